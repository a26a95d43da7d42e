/*
 * Marker presenter contract for the warning-update window, adding no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IWarningUpdatePresenter : IWindowPresenter
	{
	}
}
