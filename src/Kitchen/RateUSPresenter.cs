/*
 * Forwards rate-us view actions to the model, which is cast in init.
 */
namespace Kitchen
{
	using Engine;

	public class RateUSPresenter : IRateUSPresenter
	{
		private IRateUSModel _model;
		public RateUSPresenter() { }
		public void init(IWindowModel model, IWindowView view)
		{
			_model = model as IRateUSModel;
		}

		#region IRateUSPresenter
		public void SetPlayerRateUS() {
			_model.SetPlayerRateUS();
		}

		public void closePressed() {
			_model.close();
		}
		#endregion //IRateUSPresenter

		public void destroy() {
		}
	}
}
