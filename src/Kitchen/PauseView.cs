/*
 * Unity view for the pause window. Button callbacks go to the presenter. The sound and music
 * toggles are redrawn from the presenter's stored settings at start and after each change. Booster
 * names from the buttons are mapped to item ids before buying. When the model reports an item that
 * can't be bought yet, the matching booster tooltip is shown for two seconds by a coroutine, with
 * at most one tooltip visible.
 */
namespace Kitchen
{
	using System.Collections;
	using UnityEngine;
	using UnityEngine.UI;
    using Engine;
    using Zenject;
	using Models;
    using utils;

	public class PauseView : MonoBehaviour, IPauseView
	{
		/// <summary>
		/// White with alpha 0 or 1, used to hide one of a toggle's two graphics while showing the
		/// other.
		/// </summary>
		private Color _alphaZero = new Color(1, 1, 1, 0);
		private Color _alphaOne = new Color(1, 1, 1, 1);

        public BoosterTooltip tooltipInstantDish;
        public BoosterTooltip tooltipInstantCook;
        public BoosterTooltip tooltipHeartBlast;
		public Toggle MusicToggle;
		public Toggle SoundToggle;
		private Coroutine _hideTooltipCoroutine;
		/// <summary>
		/// Reads sound and music state through the presenter, so init must have been called before
		/// Unity runs Start.
		/// </summary>
		private void Start() {
			UpdateSoundGraphicsState();
			UpdateMusicGraphicsState();
		}

		public GameObject getGameObject() { return gameObject; }
		public GameObject btReplay;
        public GameObject btMap;
		private PausePresenter _presenter;
        [Inject]
        private ILog _log;
		public void init(IWindowPresenter presenter) {
			_presenter = presenter as PausePresenter;
		}

		private void UpdateSoundGraphicsState()
		{
			UpdateGraphics(SoundToggle, _presenter.GetSoundPreferences());
		}

		private void UpdateMusicGraphicsState()
		{
			UpdateGraphics(MusicToggle, _presenter.GetMusicPreferences());
		}

		/// <summary>
		/// Off shows the target graphic and hides the check graphic by alpha; on does the reverse.
		/// The toggle's own isOn is never touched here.
		/// </summary>
		private void UpdateGraphics(Toggle toggleObject, bool state)
		{
			if (!state)
			{
				toggleObject.graphic.color = _alphaZero;
				toggleObject.targetGraphic.color = _alphaOne;
			}
			else
			{
				toggleObject.graphic.color = _alphaOne;
				toggleObject.targetGraphic.color = _alphaZero;
			}

			// Disabling and then re-enabling both graphics in the same call leaves them enabled,
			// whatever state they had before.
			toggleObject.graphic.enabled = toggleObject.targetGraphic.enabled = false;
			toggleObject.graphic.enabled = toggleObject.targetGraphic.enabled = true;

		}

		public void ToggleMuteSounds()
		{
			_presenter.ToggleMuteSounds();
			UpdateSoundGraphicsState();
		}

		public void ToggleMuteMusic()
		{
			_presenter.ToggleMuteMusic();
			UpdateMusicGraphicsState();
		}

		public void closePressed() {
			_presenter.closePressed();
		}
		public void playPressed() {
			_presenter.playPressed();
		}
		public void gotoMapPressed() {
			_presenter.gotoMapPressed();
		}
		public void replayPressed(){
			_presenter.replayPressed();
		}

		/// <summary>
		/// Unknown names map to -1, which is logged in boosterIdFromName and not passed on to the
		/// presenter.
		/// </summary>
		public void ingameBoosterBuy(string boosterName) {
			int id = boosterIdFromName(boosterName);
			if (id >= 0) {
				_presenter.ingameBoosterBuy(id);
			}
		}

        /// <summary>
        /// Codes 205, 204 and 203 select the instant dish, instant cook and heart blast tooltips,
        /// matching the ids that boosterIdFromName produces.
        /// </summary>
        public void showCantBuyItemTooltip(MItem item)
        {
            BoosterTooltip tooltip = null;
            switch (item.code)
            {
                case 205: //InstantDish
                tooltip = tooltipInstantDish; break;
                case 204: //InstantCook
                tooltip = tooltipInstantCook; break;
                case 203: //HeartBlast
                tooltip = tooltipHeartBlast; break;
            }

            // A tooltip already on screen is left running with its current timer instead of being
            // restarted.
            if (tooltip.gameObject.activeSelf) 
			{
				return;
			}

			tooltip.boosterOpenLevel = item.xml.attrAsInt("level", false);
            
			// The pending hide is stopped and all three tooltips are hidden first, so a new
			// tooltip never shares the screen with an earlier one or gets hidden early by the
			// earlier timer.
			if (_hideTooltipCoroutine != null) {
				StopCoroutine(_hideTooltipCoroutine);
			}

			tooltipInstantDish.gameObject.SetActive(false);
			tooltipInstantCook.gameObject.SetActive(false);
			tooltipHeartBlast.gameObject.SetActive(false);

			_hideTooltipCoroutine = StartCoroutine(showTooltip(tooltip));
        }

		/// <summary>
		/// Shows the tooltip, waits two seconds of scaled time, then hides it and clears the handle
		/// so no stale coroutine is stopped later.
		/// </summary>
		private IEnumerator showTooltip(BoosterTooltip tooltip) {
			tooltip.gameObject.SetActive(true);

			yield return new WaitForSeconds(2f);
            
			tooltip.gameObject.SetActive(false);
			_hideTooltipCoroutine = null;
		}

		private int boosterIdFromName(string boosterName) {
			switch (boosterName) {
				case "instantCook": return 204; 
				case "instantDish": return 205; 
				case "heartBlast": return 203; 
			}
			_log.logErrorFormat("unknown booster name: name={0}", boosterName);
			return -1;
		}
	}
}
