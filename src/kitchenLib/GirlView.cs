/*
 * Plays one of several named animator objects for a character and signals when a frame label
 * ending in "end" arrives, through a one-shot callback and a persistent UnityEvent. It also shows
 * the connected TMyPers's carried items (item1 to item3) by parenting their transforms to left and
 * right hand holders. The holders are placed at GirlHandMarker components found under the active
 * animator. Markers are cached per animator on its first play. updateHands reruns on connect and
 * on each animation switch, and Update keeps the holders on the markers while snapping is on.
 */
namespace kitchenLib
{
    using itemsLib;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Events;
    using UnityEngine.UI;
    using utils;
    public class GirlView : MonoBehaviour
    {
        /// <summary>
        /// Marker arrays cached per animator on first play, so GetComponentsInChildren runs once
        /// per animator; findHand and Update read from this cache.
        /// </summary>
        private Dictionary<Animations.AnimatorInfo, GirlHandMarker[]> _handMarkers;
        [SerializeField]
        private Transform _leftHandHolder;
        [SerializeField]
        private Transform _rightHandHolder;
        /// <summary>
        /// Set when an item is parented to a holder; Update moves the holders only while this is
        /// true and clears it once both holders have no children.
        /// </summary>
        private bool _updateHandsSnapping;
        private Animations.AnimatorInfo _currentAnimatorInfo;
        /// <summary>
        /// One-shot callback set by gotoAndStop; the next "end" label invokes it with the current
        /// animator's name and then clears it.
        /// </summary>
        private Action<string> _onCurrentAnimFinished;
        private TMyPers _girl;
        public Animations.AnimatorInfo[] Animators;
        /// <summary>
        /// Created in Awake rather than serialized; unlike the one-shot callback it fires on every
        /// "end" label until listeners are removed in OnDestroy.
        /// </summary>
        [NonSerialized]
        public UnityEvent OnCurrentAnimationComplete;
        public Transform rewardInfMarker;
        public GameObject itemCarry;
        public Transform itemCarryContainer1;
        public Transform itemCarryContainer2;
        /// <summary>
        /// Transforms shown as held items, in item1, item2, item3 order with null items skipped, so
        /// it holds at most three entries.
        /// </summary>
        private List<Transform> _items = new List<Transform>();

        /// <summary>
        /// Stores the character data and rebuilds the held items at once; if no animator has played
        /// yet, findHand returns null and items are not snapped.
        /// </summary>
        public void connect(TMyPers girl)
        {
            _girl = girl;
            updateHands();
        }

        /// <summary>
        /// Disables and hides every animator so that only the one later chosen by
        /// PlayCurrentAnimator is visible.
        /// </summary>
        private void Awake()
        {
            this.OnCurrentAnimationComplete = new UnityEvent();
            this._handMarkers = new Dictionary<Animations.AnimatorInfo, GirlHandMarker[]>();
            int i = 0;
            while (i < this.Animators.Length)
            {
                this.Animators[i].animator.enabled = false;
                this.Animators[i].animator.gameObject.SetActive(false);
                i++;
            }
        }

        private void OnDestroy()
        {
            if (this.OnCurrentAnimationComplete != null)
            {
                this.OnCurrentAnimationComplete.RemoveAllListeners();
            }
        }

        /// <summary>
        /// Any label ending in "end", e.g. "idle_end", completes the current animation; the
        /// callback runs before the event.
        /// </summary>
        public void OnEnterFrameHandler(string label)
        {
            if (label.EndsWith("end"))
            {
                if (this._onCurrentAnimFinished != null)
                {
                    this._onCurrentAnimFinished(this._currentAnimatorInfo.name);
                    this._onCurrentAnimFinished = null;
                }
                this.OnCurrentAnimationComplete.Invoke();
            }
        }

        /// <summary>
        /// Replaces any pending callback, even with null, before switching; despite the name, the
        /// chosen animator is enabled and plays.
        /// </summary>
        public void gotoAndStop(string fullName, Action<string> onFinished = null)
        {
            this._onCurrentAnimFinished = onFinished;
            this.PlayCurrentAnimator(fullName);
        }

        /// <summary>
        /// Hides the previous animator first; if no entry matches fullName, it stays hidden yet
        /// remains current, and the hands are not updated.
        /// </summary>
        private void PlayCurrentAnimator(string fullName)
        {
            if (this._currentAnimatorInfo != null)
            {
                this._currentAnimatorInfo.animator.gameObject.SetActive(false);
                this._currentAnimatorInfo.animator.enabled = false;
            }
            for (int i = 0; i < Animators.Length; i++)
            {
                if (Animators[i].name == fullName)
                {
                    if (!this._handMarkers.ContainsKey(Animators[i]))
                    {
                        GirlHandMarker[] markers = Animators[i].animator.gameObject.GetComponentsInChildren<GirlHandMarker>();
                        this._handMarkers.Add(Animators[i], markers);
                    }

                    _currentAnimatorInfo = Animators[i];
                    if (!_currentAnimatorInfo.animator.enabled)
                        _currentAnimatorInfo.animator.enabled = true;

                    _currentAnimatorInfo.animator.gameObject.SetActive(true);

                    // Runs after activation so the items snap to this animator's markers.
                    updateHands();

                    break;
                }
            }
        }

        /// <summary>
        /// Pauses by disabling the Animator while leaving its object visible; currentAnimPlay
        /// re-enables it.
        /// </summary>
        public void currentAnimStop()
        {
            Debug.LogFormat("girlView.currentAnimStop");
            if (this._currentAnimatorInfo.animator != null)
            {
                this._currentAnimatorInfo.animator.enabled = false;
            }
        }
        public void currentAnimPlay()
        {
            Debug.LogFormat("girlView.currentAnimPlay");
            if (this._currentAnimatorInfo.animator != null)
            {
                this._currentAnimatorInfo.animator.enabled = true;
            }
        }

        /// <summary>
        /// Returns the first cached marker whose IsLeft matches, or null when nothing has played or
        /// no marker exists for that side.
        /// </summary>
        private Transform findHand(bool left)
        {
            if (this._currentAnimatorInfo == null || !_handMarkers.ContainsKey(this._currentAnimatorInfo))
            {
                return null;
            }
            var markers = _handMarkers[_currentAnimatorInfo];
            foreach (var hand in markers)
            {
                if (hand.IsLeft == left)
                {
                    return hand.transform;
                }
            }

            return null;
        }

        /// <summary>
        /// Rebuilds the held items from the character's slots and destroys old ones no longer
        /// present. Example: held [A, B], new slots give [B, C]; A is destroyed, _items becomes [B,
        /// C], B goes to the left hand and C to the right.
        /// </summary>
        void updateHands()
        {
            if (_girl == null)
                return;

            // Starts as the old items, then IntersectWith keeps only those still carried, which
            // are the ones to spare from destruction.
            var neededItemIds = new HashSet<Transform>(_items);
            var newItems = new List<Transform>();

            addItem(newItems, _girl.item1);
            addItem(newItems, _girl.item2);
            addItem(newItems, _girl.item3);

            neededItemIds.IntersectWith(newItems);

            // Remove extra hand items
            for (int count = _items.Count - 1; count >= 0; count--)
            {
                // Walks backward so RemoveAt does not shift entries not yet visited; the list is
                // cleared afterwards anyway, so this pass matters only for destroying items.
                if (_items[count] == null)
                {
                    _items.RemoveAt(count);
                    continue;
                }
                if (_items[count].gameObject == null)
                {
                    _items.RemoveAt(count);
                    continue;
                }
                if (!neededItemIds.Contains(_items[count]))
                {
                    GameObject.Destroy(_items[count].gameObject);

                    _items.RemoveAt(count);
                }
            }

            // Clear hand items list
            _items.Clear();

            // Add new hand items
            _items.AddRange(newItems);

            // The carry object is shown only when exactly three items are held.
            itemCarry.SetActive(_items.Count == 3);

            // Zero items stops snapping; one goes to the left hand; two split left and right;
            // three put itemCarry in the left hand with the first two inside its containers and
            // the third in the right hand.
            switch (_items.Count)
            {
                case 0:
                    _updateHandsSnapping = false;
                    break;
                case 1:
                    tryToSnapToHand(_items[0], true);
                    break;
                case 2:
                    tryToSnapToHand(_items[0], true);
                    tryToSnapToHand(_items[1], false);
                    break;
                case 3:
                    tryToSnapToHand(itemCarry.transform, true);
                    UnityAdapter.addChild(itemCarryContainer1, _items[0], true);
                    UnityAdapter.addChild(itemCarryContainer2, _items[1], true);
                    tryToSnapToHand(_items[2], false);

                    // Moves the two carried images up by half their sprite height, e.g. a sprite
                    // 80 tall ends at local y 40, with x taken from anchoredPosition.
                    Image img1 = _items[0].gameObject.GetComponent<Image>();
                    Image img2 = _items[1].gameObject.GetComponent<Image>();
                    Debug.Log("img1.minHeight ==== " + img1.minHeight);
                    img1.rectTransform.localPosition = new Vector2(img1.rectTransform.anchoredPosition.x,
                                                                    img1.sprite.rect.height * 0.5f);
                    img2.rectTransform.localPosition = new Vector2(img2.rectTransform.anchoredPosition.x,
                                                                    img2.sprite.rect.height * 0.5f);
                    break;
                default:
                    _updateHandsSnapping = false;
                    break;
            }

        }

        /// <summary>
        /// Null slots are skipped; a null movieClip is logged but still appended, so _items can
        /// hold null entries.
        /// </summary>
        void addItem(List<Transform> newItems, TItem item)
        {
            if (item == null)
            {
                return;
            }

            if (item.movieClip == null)
            {
                Debug.LogError("MC DESTROYED");
            }

            newItems.Add(item.movieClip);
        }

        /// <summary>
        /// With no marker for that side the item stays where it is and the snapping flag is left
        /// unchanged.
        /// </summary>
        void tryToSnapToHand(Transform item, bool isLeftHand)
        {
            var hand = findHand(isLeftHand);
            if (hand == null)
            {
                return;
            }

            if (isLeftHand)
            {
                _leftHandHolder.position = hand.position;
                UnityAdapter.addChild(_leftHandHolder, item, true);
            }
            else
            {
                _rightHandHolder.position = hand.position;
                UnityAdapter.addChild(_rightHandHolder, item, true);
            }

            _updateHandsSnapping = true;
            // Item scale is set to 0.01 after parenting under the holder.
            item.localScale = Vector3.one * 0.01f;
        }

        /// <summary>
        /// Each frame while snapping, re-checks that a holder still has children and moves each
        /// holder to its side's marker; with several markers on one side, the last one wins.
        /// </summary>
        private void Update()
        {
            if (_updateHandsSnapping)
            {
                _updateHandsSnapping = _leftHandHolder.childCount > 0 || _rightHandHolder.childCount > 0;
                GirlHandMarker[] markers = this._handMarkers[_currentAnimatorInfo];
                for (int i = 0; i < markers.Length; i++)
                {
                    if (markers[i].IsLeft)
                    {
                        _leftHandHolder.position = markers[i].transform.position;
                    }
                    else
                    {
                        _rightHandHolder.position = markers[i].transform.position;
                    }
                }
            }
        }
    }
}
