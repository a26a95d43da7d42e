/*
 * Holds a device's animation and cup setup. It maps an item id to an animator name, plays that
 * animator with a baseFrame integer chosen from a state index, and shows a given number of cup
 * objects. When animation events are assigned, Start links each one back to AnimationComplete and
 * turns on deferral. The first completion then turns deferral off and applies the last requested
 * cup count; after that, showCups applies at once.
 */
using System;
using Animations;
using Engine;
using UnityEngine;

namespace itemsLib
{
	[ExecuteInEditMode]
	public class DeviceData : MonoBehaviour {
		

		public ClickReciever clickReciever;
		
		/// <summary>
		/// ItemDeviceView exposes this as totalFrames.
		/// </summary>
		public int animationCount;
		/// <summary>
		/// Configs for animation.
		/// </summary>
		[Serializable]
		public class AnimConfig
		{
			public int	itemId;
			public String animatorName;
		}

		public AnimConfig[] animConfig;

		public GameObject[] cups = null;

		public CustomAnimationEvent[] AnimationEvents=null;

		public bool anchorItemToBottom = false; //if true, when item added to item container - it's anchored to bottom outside, and it's center is bottom of container. Needed for Fryer for example
		
		public bool ShowCupsAfterAnimationEnds = false;

		/// <summary>
		/// The latest count requested while deferral is on.
		/// </summary>
		private int _cupsToShowAfterAnimationEnds = 0;
		
		void Start () { 
			if (AnimationEvents.Length > 0)				
			{ 
				for (int i = 0; i < AnimationEvents.Length; i++)
				{
					AnimationEvents[i].AnimationCallBack = new Action(AnimationComplete);
				}
				ShowCupsAfterAnimationEnds = true;
			}		
		}	

		private void OnDestroy() {
			if (AnimationEvents.Length > 0)				
			{ 
				for (int i = 0; i < AnimationEvents.Length; i++)
				{
					AnimationEvents[i].AnimationCallBack = null;														
				}		
			}	

		}

		private void AnimationComplete()
		{
			ShowCupsAfterAnimationEnds = false;				
			showCups(_cupsToShowAfterAnimationEnds);
		}


		[SerializeField]
		private AnimatorControllerHelper _animator;

		private string _animName;

		private int _itemId;

		private ILog _log;

		private int _baseFrameIndex;

		/// <summary>
		/// Must be called before gotoAndStop, which plays the animator name chosen here; if no
		/// config matches the item id, a warning is logged and the previous name is kept.
		/// </summary>
		public void init (TItem item, ILog log) {
			_log = log;
			configureAnimationBase (item.itemId );
			if (_animator != null)
			{
				_animator.ResetAnimators();			
			}
		}
		
		private void configureAnimationBase(int itemId) {

			_itemId = itemId;
			var cfg = Array.Find(animConfig, x => x.itemId == itemId);
			if (cfg != null)
			{
				_animName = cfg.animatorName;			
			}
			else
			{
				_log.logWarningFormat ("animationConfig not found: itemId = {0}", _itemId);
			}

		}
		
		/// <summary>
		/// -1 means no state has been played yet, so the first gotoAndStop always plays; stop sets
		/// it back to -1.
		/// </summary>
		private int _prevIndex = -1;

		public void gotoAndStop(int index) {
	
			// Repeating the same index does nothing. An inactive GameObject does not record the
			// index either, so that index can still play on a later call.
			if (_animator == null || !gameObject.activeSelf || _prevIndex == index) {
				return;
			}

			Debug.Log("index ============== "+index);
			_prevIndex = index;
			int baseFrame = 0;
			// Indices 0 and 1 share baseFrame 0, and each later index up to 5 maps to one less
			// than itself; any other index logs an error and uses 0.
			switch (index) {
			case 0:
			case 1:
                    baseFrame = 0;
                    break;
			case 2:
                    baseFrame = 1;
                    break;
			case 3:
                    baseFrame = 2;
                    break;
			case 4:
                    baseFrame = 3;
                    break;
			case 5:
					baseFrame = 4;
					break;
			default:
					baseFrame = 0;
					_log.logErrorFormat("unknown animation: index={0}, device={1}", index, Utils.createFullNameOfObject(this) );
                break;
			}

			// baseFrame is set only when PlayCurrentAnimator reports success.
			if (_animator.PlayCurrentAnimator (_animName, false)) {
				_animator.CurrentAnimatorInfo.animator.SetInteger("baseFrame", baseFrame);
			}
        }

		public void stop() {

			_prevIndex = -1;
			if (_animator != null)
			{
				_animator.StopCurrentAnimator (true);
			}
		}

		public void showCups(int cupCount) {

			if (ShowCupsAfterAnimationEnds)
			{
				_cupsToShowAfterAnimationEnds = cupCount;
				return;
			}

			// Cups with an index below cupCount are shown and the rest hidden; for example,
			// cupCount 2 with four cups shows the first two. A null cups array changes nothing.
			var count = cups == null ? 0 : cups.Length;
			for (var i = 0; i < count; i++) {
				var cup = cups [i];
				if (cup != null) {
					cup.SetActive (i < cupCount);
				}
			}
		}
	}
	
}
