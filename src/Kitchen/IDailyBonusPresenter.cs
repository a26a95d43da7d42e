/*
 * Marker contract for the daily bonus presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IDailyBonusPresenter : IWindowPresenter
	{
	}
}
