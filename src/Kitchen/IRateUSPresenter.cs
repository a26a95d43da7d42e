/*
 * Presenter contract of the rate-us window, forwarding the rating press and the close press.
 */
namespace Kitchen
{
	using Engine;

	public interface IRateUSPresenter : IWindowPresenter
	{
		void SetPlayerRateUS();
		void closePressed();
	}
}
