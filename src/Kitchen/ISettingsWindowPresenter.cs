/*
 * Marker presenter contract for the settings window, adding no members to IWindowPresenter.
 */
namespace Kitchen
{
	using Engine;

	public interface ISettingsWindowPresenter : IWindowPresenter
	{
	}
}
