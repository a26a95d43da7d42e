/*
 * Marker contract for the post-loss hint presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IHintsAfterLoosePresenter : IWindowPresenter
	{
	}
}
