/*
 * Connects the pause view to the pause model. Button handlers are forwarded one to one, and play
 * and close both simply close the window. Of the model's change events, only the can't-buy notice
 * is handled: the presenter shows a tooltip on the view and then clears the notice. init
 * subscribes to OnChanged and destroy unsubscribes, so the two must be paired.
 */
namespace Kitchen
{
	using Engine;
	using Models;

	public class PausePresenter : IPausePresenter
	{
		private IPauseModel _model;
		private IPauseView _view;
		public PausePresenter() { }
		public IPauseModel model { get { return _model; } }
		public void init(IWindowModel model, IWindowView view)
		{
			_model = model as IPauseModel;
			_view = view as IPauseView;

			_model.OnChanged += OnModelChanged;
		}

		#region model callbacks
		/// <summary>
		/// A non-null cantBuyItem shows the tooltip, and the reset to null raises a second event
		/// with newVal null, which this branch ignores. That reset lets the same item trigger again
		/// later.
		/// </summary>
		private void OnModelChanged(string field, object oldVal, object newVal)	{
			switch (field)
			{
				case PauseModel.field_cantBuyItem:
					if (newVal != null) 
					{
						_view.showCantBuyItemTooltip((MItem)newVal);
						_model.cantBuyItem = null;
					}
					break;
			}
		}
		#endregion //model callbacks

		#region IPausePresenter
		public void playPressed() {
			_model.close();
		}
		public void gotoMapPressed() {
			_model.gotoMap();
		}
		public void replayPressed(){
			_model.replay();
		}

		public bool GetSoundPreferences()
		{
			return _model.GetSoundPrefs();
		}
		public bool GetMusicPreferences()
		{
			return _model.GetMusicPrefs();
		}

		public void ToggleMuteSounds()
		{
			_model.ToggleMuteSounds();
		}

		public void ToggleMuteMusic()
		{
			_model.ToggleMuteMusic();
		}

		public void closePressed() {
			_model.close();
		}
		public void optionPressed(Option option, bool stateOn) {
			_model.optionChanged(option, stateOn);
		}

		public void ingameBoosterBuy(int boosterId) {
			_model.ingameBoosterBuy(boosterId);
		}

		/// <summary>
		/// Detaches the handler that init attached.
		/// </summary>
		public void destroy() {
			_model.OnChanged -= OnModelChanged;
		}
		#endregion //IPausePresenter
	}
}
