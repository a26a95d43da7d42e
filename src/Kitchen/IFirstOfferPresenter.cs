/*
 * Marker contract for the first offer presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IFirstOfferPresenter : IWindowPresenter
	{
	}
}
