/*
 * Marker contract for the cookie shape presenter; it adds no members.
 */
namespace Kitchen
{
	using Engine;

	public interface ICookiesShapePresenter : IWindowPresenter
	{
	}
}
