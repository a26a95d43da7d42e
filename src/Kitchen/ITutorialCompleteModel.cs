/*
 * Tutorial-complete model contract: a write-only share flag, retry and close.
 */
namespace Kitchen
{
	using Engine;

	public interface ITutorialCompleteModel : IWindowModel
	{
		bool isShare { set; }
		void retry();
		void close();
	}
}
