/*
 * Contract for the first social connect model, which only needs closing.
 */
namespace Kitchen
{
	using Engine;

	public interface IFirstFBConnectModel : IWindowModel
	{
		void close();
	}
}
