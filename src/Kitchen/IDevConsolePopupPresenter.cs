/*
 * Marker contract for the developer console presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IDevConsolePopupPresenter : IWindowPresenter
	{
	}
}
