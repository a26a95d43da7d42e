/*
 * Marker view contract for the new technics window, adding nothing to IWindowView.
 */
namespace Kitchen
{
	using Engine;

	public interface INewTechnicsView : IWindowView
	{
	}
}
