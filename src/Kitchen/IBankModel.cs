/*
 * Contract for the bank window model, which is set up with a single gold flag.
 */
namespace Kitchen
{
	using Engine;

	public interface IBankModel : IWindowModel
	{
		void setData(bool gold);
	}
}
