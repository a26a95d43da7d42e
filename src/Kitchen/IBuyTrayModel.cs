/*
 * Contract for the tray purchase model: its item, buying, and closing with a result.
 */
namespace Kitchen
{
	using Engine;

	public interface IBuyTrayModel : IWindowModel
	{
		itemsLib.TItem item { get; }
		void close(object result = null);
		void buy();
	}
}
