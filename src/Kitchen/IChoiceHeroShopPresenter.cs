/*
 * Marker contract for the hero choice presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IChoiceHeroShopPresenter : IWindowPresenter
	{
	}
}
