/*
 * Marker contract for the gift window presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface IGiftWindowPresenter : IWindowPresenter
	{
	}
}
