/*
 * Shows the level complete popup and closes it through the presenter five seconds after Start.
 * Awake takes the first Animator among the children; if there is one, Start sets its
 * isAnimationRus flag when the active language is "ru".
 */
using System.Collections;
using Engine;
using Engine.Localization;
using UnityEngine;
using Zenject;

namespace Kitchen
{
    public class LevelCompleteView : MonoBehaviour, IWindowView
    {
        private Animator _animator;
        private LevelCompletePresenter _presenter;

        [Inject] private ILog _log;

        [Inject] private ILanguageSource _languageSource;

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            _presenter = (LevelCompletePresenter) presenter;
        }

        void Awake()
        {
            _animator = GetComponentInChildren<Animator>();
        }

        void Start()
        {
            // The countdown closes the window without any player input.
            StartCoroutine(startCountdown(5f));

            if (_animator != null)
                _animator.SetBool("isAnimationRus", _languageSource.activeLanguage == "ru");
        }

        public IEnumerator startCountdown(float delay = 5f)
        {
            yield return new WaitForSeconds(delay);
            _presenter.close();
        }
    }
}
