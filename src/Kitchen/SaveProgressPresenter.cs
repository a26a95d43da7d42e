namespace Kitchen
{
	using Engine;
	/// <summary>
	/// Links the save-progress view and model. It forwards the model's reward event to the view and
	/// maps the buttons to close with cancel, or to login followed by close with ok.
	/// </summary>
	public class SaveProgressPresenter : ISaveProgressPresenter
	{
		private ISaveProgressModel _model;
		private SaveProgressView _view;
		public SaveProgressPresenter() { }
		public void init(IWindowModel model, IWindowView view)
		{
			_model = model as ISaveProgressModel;
			_view = view as SaveProgressView;

			_model.OnChanged += OnChanged;
		}

		#region save progress presenter

		private void OnChanged(string field, object o, object arg3)
		{
			switch (field)
			{
				case "fbReward": _view.initWindow(arg3 as SavePanelData); break;
			}
		}

		public void destroy() {
			_model.OnChanged -= OnChanged;
		}

		public void closePressed() {
			_model.close(true);
		}

		/// <summary>
		/// The window closes at once with "ok", without waiting for the login callback, which runs
		/// later in the model.
		/// </summary>
		public void connectPressed()
		{
			_model.connect();
			_model.close(false);
		}
		#endregion //ISaveProgressPresenter
	}
}
