/*
 * Marker contract for the language window presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface ILangsWindowPresenter : IWindowPresenter
	{
	}
}
