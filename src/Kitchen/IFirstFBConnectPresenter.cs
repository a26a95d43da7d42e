/*
 * Contract for the first social connect presenter: a close handler only.
 */
namespace Kitchen
{
	using Engine;

	public interface IFirstFBConnectPresenter : IWindowPresenter
	{
		void closePressed();
	}
}
