namespace Kitchen
{
	using Engine;

	/// <summary>
	/// Turns the lost-level screen's buttons into the model's close results.
	/// </summary>
	public class FailLevelPresenter : IWindowPresenter
	{
		private FailLevelModel _model;

		public FailLevelModel model
		{
			get { return _model; }
		}

		public void init(IWindowModel model, IWindowView view)
		{
			_model = (FailLevelModel)model;
		}

		public void destroy() { }

		public void replayPressed()
		{
			_model.close(FailLevelModel.Result.REPLAY);
		}

		public void closePressed()
		{
			_model.close(FailLevelModel.Result.CANCEL);
		}
	}
}
