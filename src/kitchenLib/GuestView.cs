/*
 * Shows a guest by switching among named animators and tinting the active one's sprites and
 * images. Clicks go to the connected TGuest only while mouseEnabled is set. A stored completion
 * callback runs on the "happy_end" or "sorrow_end" labels. gotoAndStop turns a 1-based number into
 * a GuestState name to choose the animator.
 */
namespace kitchenLib
{
    using System;
    using UnityEngine;
    using UnityEngine.UI;
    using Zenject;
    using utils;
    using Engine;
    public class GuestView : MonoBehaviour
    {
        [Inject]
        private ILog _log;

        public Animations.AnimatorInfo[] animatorControllers;
        private Animator currentAnimator;
        public Transform recipePoint;
        public Transform bottomMarker;
        /// <summary>
        /// Kept across animations and not cleared after it runs, so each later happy_end or
        /// sorrow_end label calls it again.
        /// </summary>
        private Action _OnAnimationFinishCallback;


        private GameObject _animatorGameObject;
        private TGuest _guest;

        [SerializeField]
        private GameObject _tutorMask;
        public GameObject TutorMask
        {
            get { return _tutorMask; }
        }

        public void connect(TGuest guest)
        {
            this._guest = guest;
        }

        /// <summary>
        /// Defaults to false, so clicks are ignored until it is set.
        /// </summary>
        public bool mouseEnabled { get; set; }

        public void onClick()
        {
            if (this.mouseEnabled)
            {
                this._guest.clicked();
            }
        }

        /// <summary>
        /// Only these two labels trigger the callback; any other label is ignored.
        /// </summary>
        public void OnEnterFrameHandler(string labelFrame)
        {
            switch (labelFrame)
            {
                case "happy_end":
                    if (_OnAnimationFinishCallback != null)
                        _OnAnimationFinishCallback();
                    break;
                case "sorrow_end":
                    if (_OnAnimationFinishCallback != null)
                        _OnAnimationFinishCallback();
                    break;
            }
        }

        /// <summary>
        /// The number is 1-based: anim 1 becomes (GuestState)0, anim 3 becomes value 2, and that
        /// state's name selects the animator.
        /// </summary>
        public void gotoAndStop(int anim, Action onCompleted = null)
        {
            GuestState state = (GuestState)(anim - 1);

            // A null argument leaves any earlier callback in place.
            if (onCompleted != null)
                _OnAnimationFinishCallback = onCompleted;

            if (state != GuestState.None)
            {
                PlayAnimator(state.ToString());
            }
            else
            {
                _log.logError("Animator wrong state ");
            }
        }

        /// <summary>
        /// If no entry matches, or the matching entry has no Animator, currentAnimator stays null
        /// and play, stop and color changes do nothing.
        /// </summary>
        private void PlayAnimator(string name)
        {
            if (this.currentAnimator != null)
            {
                this.currentAnimator.enabled = false;
                this.currentAnimator.gameObject.SetActive(false);
                this.spriteRenderers = null;
                this.currentAnimator = null;
            }

            for (int i = 0; i < animatorControllers.Length; i++)
            {
                if (animatorControllers[i].name == name)
                {
                    currentAnimator = animatorControllers[i].animator;
                    if (currentAnimator == null)
                    {
                        _log.logError("Animator is null!");
                        return;
                    }
                    _animatorGameObject = currentAnimator.gameObject;
                    _animatorGameObject.SetActive(true);
                    currentAnimator.enabled = true;
                    // A newly activated animator keeps its own colors until color is set again.
                    spriteRenderers = _animatorGameObject.GetComponentsInChildren<SpriteRenderer>();
                    break;
                }
            }
        }

        /// <summary>
        /// Setting the color stores it and tints the current animator at once.
        /// </summary>
        public Color color
        {
            get
            {
                return this._color;
            }
            set
            {
                _color = value;
                ChangeCurrentAnimatorColor();
            }
        }

        private void ChangeCurrentAnimatorColor()
        {
            if (currentAnimator != null)
            {
                // Fetched again with inactive children included, so hidden parts are tinted too.
                spriteRenderers = _animatorGameObject.GetComponentsInChildren<SpriteRenderer>(true);
                int i = spriteRenderers.Length;
                // Counts down from the last index, e.g. length 3 visits 2, 1, 0.
                while (i-- > 0)
                {
                    spriteRenderers[i].color = _color;
                }
                imageRenderers = _animatorGameObject.GetComponentsInChildren<Image>(true);
                i = imageRenderers.Length;
                while (i-- > 0)
                {
                    imageRenderers[i].color = _color;
                }
            }
        }

        /// <summary>
        /// Keeps RGB and replaces alpha, e.g. white with 0.5 gives half-transparent white; storage
        /// as Color32 keeps alpha only in 1/255 steps.
        /// </summary>
        public void setAlpha(float alpha)
        {
            Color c = this.color;
            c.a = alpha;
            this.color = c;
        }

        public void play()
        {
            // Unity's bool conversion is false for both null and destroyed animators.
            if (currentAnimator)
            {
                currentAnimator.enabled = true;
            }
        }

        public void stop()
        {
            if (currentAnimator)
            {
                currentAnimator.enabled = false;
            }
        }

        public Vector3 getRecipePoint()
        {
            return recipePoint.position;
        }

        public const string field_color = "color";
        private Color32 _color = (Color32)Color.white;
        private static Vector2 RecipePointPos = new Vector2(-25f, 50f);
        private static Vector2 RewardPointPos = new Vector2(0f, -75f);
        private SpriteRenderer[] spriteRenderers;
        private Image[] imageRenderers;
    }

}
