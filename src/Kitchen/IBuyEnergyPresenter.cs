/*
 * Marker contract for the energy purchase presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IBuyEnergyPresenter : IWindowPresenter
	{
	}
}
