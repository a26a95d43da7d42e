/*
 * Plays the comics animation over a black backdrop and shows a localized caption for each
 * animation label. It closes when the animation ends or when the player skips twice. Closing
 * stores a PlayerPrefs flag, after which CanBeShown returns false.
 */
using UnityEngine;
using UnityEngine.UI;
using app;
using utils;
using Engine;
using Engine.Localization;
using Zenject;

namespace Kitchen
{
	public class ComicsView: MonoBehaviour, IWindowView {
		
		[Inject] ILocalization _localization;
		public Button SkipBtn;
		public Animator ComicsAnimationController;
		public Text ComicsText;

		private ComicsPresenter _presenter;
	    private bool _isBusy;
	    private float _oldAlphaValue;
	    private Image _parentImage;


        /// <summary>
        /// Могут ли комиксы быть показаны
        /// </summary>
        public static bool CanBeShown()
        {
            // GetInt gives 0 for a missing key, so the comics keep showing until the flag is
            // stored as 1.
            return PlayerPrefs.GetInt(PlayerPrefsConstants.COMICS_PREFS_KEY) == 1 ? false : true;
        }

        void Start()
        {
            ReScaler.Fit(gameObject, 1000, 700);
            _parentImage = GetComponentInParent<Image>();
            // The parent image's alpha is saved so OnDestroy can restore it after the backdrop is
            // turned black.
            _oldAlphaValue = _parentImage.color.a;
            if (_parentImage != null)
            {
                _parentImage.color = Color.black;
            }
        }

        void OnDestroy()
        {
            _parentImage.color = new Color(_parentImage.color.r, _parentImage.color.g, _parentImage.color.b, _oldAlphaValue);
        }



		public GameObject getGameObject()
		{
			return gameObject;
		}



		public void init(IWindowPresenter presenter)
		{
			_presenter = (ComicsPresenter)presenter;
		}



		public void SkipComics()
		{
            // первое быстрое нажатие - комикс отыгрывается до полного экрана с текстом
            // повторное нажатие закрывает комикс
		    if (ComicsAnimationController.GetCurrentAnimatorStateInfo(0).normalizedTime < 0.5f)
		    {
                ComicsAnimationController.Play(0, -1, 0.5f);
		    }
		    else
		    {
                CloseComics();
		    }
			
		}



        private void CloseComics()
        {
            // комиксы больше не показываем
            PlayerPrefs.SetInt(PlayerPrefsConstants.COMICS_PREFS_KEY, 1);
            _presenter.close();
		}



        /// <summary>
        /// Receives an animation label and uses it as a localization key. An unknown key clears the
        /// caption.
        /// </summary>
        public void OnEnterFrameHandler(string labelFrame)
		{
			ComicsText.text = (_localization.containsString(labelFrame)) ? _localization[labelFrame] : string.Empty;
		}



		private void Update()
		{
            // _isBusy makes the end-of-animation close run once instead of on every later frame.
            if (_isBusy)
                return;

            if (ComicsAnimationController.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1)
            {
                _isBusy = true;
                SkipBtn.enabled = false;
                CloseComics();
            }
		}
	}
}
