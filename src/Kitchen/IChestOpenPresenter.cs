/*
 * Marker contract for the chest-opening presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IChestOpenPresenter : IWindowPresenter
	{
	}
}
