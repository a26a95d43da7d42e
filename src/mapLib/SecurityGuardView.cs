/*
 * Displays a post's guard: update compares the post's clip and tooltip flags with what is
 * currently shown, plays the open or closed animation, and toggles the tooltip and click receiver
 * to match. Clicks are reported only on release and only while the post is active. Animation end
 * labels fire the open and closed callbacks, and after opening the object is hidden when the clip
 * is not visible.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Animations;
using Engine;

namespace mapLib
{
	public class SecurityGuardView : MonoBehaviour
	{
		public Action OnClick;
		public Action OnCloseAnimationComplete;
		public Action OnOpenAnimationComplete;

		public AnimatorControllerHelper animator;
		public GameObject tooltipPanel;

		public Text tooltipLabel;
		public Text unlockPriceLabel;
		public Button unlockButton;

		public ClickReciever clickReciever;
		private Post _postData;

		public void SetPostData(Post postData)
		{
			this._postData = postData;


			// SetPostData must run before update, which reads _postData without a null check.
			unlockPriceLabel.text = _postData.GetPrice().ToString();
		}

		public void OnClickHandler(bool isDown, PointerEventData eventData, System.Object passedObject)
		{
			if (_postData == null || !_postData.isActived)
				return;

			if(!isDown && OnClick != null)
				OnClick();
		}

		public void OnEnterFrameHandler(string frameLabel)
		{
			switch(frameLabel)
			{
			case "_open":
				if(OnOpenAnimationComplete != null)
					OnOpenAnimationComplete();
				if (_postData != null && !_postData.isClipVisible)
					gameObject.SetActive (false);
				break;
			case "_closed":
				if(OnCloseAnimationComplete != null)
					OnCloseAnimationComplete();
				break;
			}
		}

		public void update()
		{
			Debug.LogWarning ("securityGuardView update");
			// The guard counts as shown only when both this object and the animator's first child
			// are active.
			var isAnimationBit = animator.transform.GetChild(0).gameObject.activeSelf && gameObject.activeSelf;
			if (isAnimationBit != _postData.isClipVisible) {
				if (_postData.isClipVisible) {
					animator.PlayCurrentAnimator ("closed", true);
				} else {
					animator.PlayCurrentAnimator ("open", false);
				}
			}

			// When the open clip was started, hiding waits until that clip reaches its end frame.
			if (_postData.isClipVisible || !isAnimationBit)
				gameObject.SetActive (_postData.isClipVisible);

			var isActive = tooltipPanel.activeSelf;
			if (isActive != _postData.isTooltipVisible) {
				tooltipPanel.SetActive (_postData.isTooltipVisible);
				clickReciever.gameObject.SetActive (_postData.isTooltipVisible);
			}
		}
	}
}
