/*
 * Marker contract for the comics presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IComicsPresenter : IWindowPresenter
	{
	}
}
