/*
 * Uses the glass animation as a progress bar. On Start it subscribes to the model's OnChanged
 * through the presenter and reads the length of the first clip; each change then seeks the
 * animator to that fraction of the clip. init must run before Start, because Start reads the
 * presenter.
 */
using Engine;
using UnityEngine;

namespace Kitchen
{
    public class IntroView : MonoBehaviour, IIntroView
    {
        public GameObject glass;

        private Animator animator;
        private float animationTime;

        private float _progress;
        private IIntroPresenter _presenter;

        public GameObject getGameObject()
        {
            return gameObject;
        }

        public void init(IWindowPresenter presenter)
        {
            _presenter = (IIntroPresenter) presenter;
        }

        void Start()
        {
            var model = _presenter.model;
            model.OnChanged += onChangeView;

            animator = glass.transform.GetComponent<Animator>();
            animationTime = animator.runtimeAnimatorController.animationClips[0].length;

            utils.ReScaler.Fit(gameObject, 1477, 682);
        }

        private void onChangeView(string type, object oldProgress, object progress)
        {
            _progress = (float) progress;
            if (animator != null)
            {
                // Progress is on a 0..100 scale, so 50 with a 2 s clip seeks to 1 s.
                animator.PlayInFixedTime(0, 0, animationTime * _progress / 100);
            }
        }
    }
}
