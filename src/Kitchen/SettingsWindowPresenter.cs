namespace Kitchen
{
	using Engine;
	/// <summary>
	/// Maps settings view actions to the model. Support, privacy and terms close the window after
	/// their model call. Connect and language leave closing to the model's own callbacks.
	/// </summary>
	public class SettingsWindowPresenter : ISettingsWindowPresenter
	{
		private ISettingsWindowModel _model;
		public SettingsWindowPresenter() { }
		public ISettingsWindowModel model { get { return _model; } }
		public void init(IWindowModel model, IWindowView view)
		{
			_model = (ISettingsWindowModel)model;
		}

		public void closePressed() {
			_model.close();
		}
		public void destroy() { }

		/// <summary>
		/// No close here, because the model closes on logout at once and on login in its callback.
		/// </summary>
		public void connectPressed() {
			_model.connect();
		}

		/// <summary>
		/// goCommunity closes the window itself.
		/// </summary>
		public void communityPressed() {
			_model.goCommunity();
		}

        /// <summary>
        /// Closing waits for the language window's result inside the model.
        /// </summary>
        public void chooseLangPressed()
        {
            _model.chooseLang();
        }

		public void supportPressed() {
			_model.goSupport();
			_model.close();
		}
		
		public void showPrivacy() {
			_model.showPrivacy();
			_model.close();
		}

		public void showTerms() {
			_model.showTerms();
			_model.close();
		}
	}
}
