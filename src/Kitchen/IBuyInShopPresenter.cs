/*
 * Marker contract for the in-shop purchase presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IBuyInShopPresenter : IWindowPresenter
	{
	}
}
