/*
 * Marker contract for the intro view; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IIntroView : IWindowView
	{
	}
}
