/*
 * Marker contract for the item purchase presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IBuyItemPresenter : IWindowPresenter
	{
	}
}
