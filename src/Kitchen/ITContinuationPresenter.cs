/*
 * Marker presenter contract for the continuation window, adding no members.
 */
namespace Kitchen
{
	using Engine;

	public interface ITContinuationPresenter : IWindowPresenter
	{
	}
}
