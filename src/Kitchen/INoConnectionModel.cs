/*
 * Window model contract with a single close action, implemented by several notice models.
 */
namespace Kitchen
{
	using Engine;

	public interface INoConnectionModel : IWindowModel
	{
		void close();
	}
}
