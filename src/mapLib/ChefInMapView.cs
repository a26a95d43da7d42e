/*
 * Drives a chef on the map through its animations, a gift box and a speech bubble. Action starts
 * the throw, Update keeps the box on the hand point, and the box then flies to the screen centre,
 * grows and opens; frame labels arriving in OnEnterFrame advance each step and fire the stored
 * callbacks. Once Action has run, isInClickAction stays set, which blocks Idle, further Action
 * calls and click reports.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Engine;
using UnityEngine.EventSystems;
using DigitalRuby.Tween;
using System.Text;
using Animations;

namespace mapLib
{
	public class ChefInMapView : MonoBehaviour
	{
		public Action OnClick;
		public Action OnGiftAnimationComplete;

		private const string ActionAnimKey = "action";
		private const string WaitAnimKey = "wait";

		private const float SignAppearInterval = 0.2f;

		[SerializeField]
		private AnimatorControllerHelper animator;
		[SerializeField]
		private Animator bubbleAnimator;
		[SerializeField]
		private Transform giftHandSnapPoint;
		[SerializeField]
		private Animator giftBoxAnimator;
		public Text bubbleText;

		private StringBuilder sbSign;

		private Action OnBubbleShow;
		private Action OnBubbleHided;
		private Action OnBubbleWaitComplete;

		private bool snapGiftToHands = false;
		private bool isInClickAction = false;
		/// <summary>
		/// Seconds between the end of the bubble show animation and the OnBubbleShow callback; set
		/// by each accepted ShowBubble call.
		/// </summary>
		private float delayShowComplete = 0;

		void Awake()
		{
			giftBoxAnimator.gameObject.SetActive(false);
			animator.ResetAnimators();
			bubbleText.text = string.Empty;
			sbSign = new StringBuilder();
		}

		void OnDestroy()
		{
			snapGiftToHands = false;
			OnBubbleHided = null;
			OnBubbleShow = null;
			sbSign = null;
		}

		public void Idle()
		{
			if (isInClickAction)
				return;
			animator.PlayCurrentAnimator(WaitAnimKey,false);
		}

		public void Action()
		{
			if(isInClickAction)
				return;
			isInClickAction = true;
			snapGiftToHands = true;
			giftBoxAnimator.gameObject.SetActive(true);
			animator.PlayCurrentAnimator(ActionAnimKey, false);
		}

		void Update()
		{
			if (snapGiftToHands)
			{
				giftBoxAnimator.transform.position = giftHandSnapPoint.position;
			}
		}

		public void OnEnterFrame(string frameLabel)
		{
			
			if (frameLabel == "gift_throw_complete")
			{
				snapGiftToHands = false;
				// Half a second after the throw ends, the box starts its flight to the screen
				// centre.
				Invoke("MoveGiftBoxToCenter", 0.5f);
			}
			else if (frameLabel == "bubble_show_complete")
			{
				// With the default ShowBubble delay, OnBubbleShow fires 0.5 seconds after this
				// label.
				Invoke("OnBubbleShowComplete", delayShowComplete);
			}
			else if (frameLabel == "bubble_hide_complete")
			{
				WindowModelHelper.safeCall (OnBubbleHided);
			}
			else if (frameLabel == "gift_box_open_complete")
			{
				WindowModelHelper.safeCall (OnGiftAnimationComplete);
			}
		}

		public void OnClickHandler(bool isDown, PointerEventData eventData, System.Object sender)
		{
			// Reports only the pointer release, and nothing once the gift action has begun.
			if (!isDown && !isInClickAction)
				WindowModelHelper.safeCall(OnClick);
		}

		public void HideBubble(Action hidecallback)
		{
			CancelInvoke("ShowSign");
			CancelInvoke("ShowRevertSign");

			OnBubbleWaitComplete = null;
			OnBubbleHided = hidecallback;

			// An already hidden bubble plays no hide animation, so the callback goes through the
			// same frame-label path at once instead of waiting for one.
			if (!bubbleAnimator.GetBool("show"))
			{
				OnEnterFrame("bubble_hide_complete");
				return;
			}

			bubbleAnimator.SetBool("show", false);
		}

		public void ShowBubble(Action showcallback, float delay = 0.5f)
		{
			// A call while the bubble is shown is ignored, so its callback is neither stored nor
			// fired.
			if (bubbleAnimator.GetBool("show"))
				return;

			MakeTextBubbleSmall();
			delayShowComplete = delay;

			CancelInvoke("ShowRevertSign");
			CancelInvoke("ShowSign");

			OnBubbleShow = showcallback;
			bubbleAnimator.SetBool("show", true);
		}

		public void Show3QuestionsBubble(Action callback)
		{
			bubbleText.text = string.Empty;
			CancelInvoke("ShowSign");
			CancelInvoke("ShowRevertSign");
			CancelInvoke("OnDelayBubbleWaitComplete");
			// The callback is stored even when the bubble is hidden, but then no sequence starts
			// that would fire it.
			OnBubbleWaitComplete = callback;
			{
				if (bubbleAnimator.GetBool("show"))
				{
					sbSign.Length = 0;
					InvokeRepeating("ShowSign", 0, SignAppearInterval);
				}
			}
		}

		private void OnBubbleShowComplete()
		{
			WindowModelHelper.safeCall(OnBubbleShow);
		}

		private void MakeTextBubbleBig()
		{
			bubbleText.resizeTextMaxSize = 30;
		}

		private void MakeTextBubbleSmall()
		{
			bubbleText.resizeTextMaxSize = 9;
		}

		private void ShowSign()
		{
			MakeTextBubbleBig();
			sbSign.Append('?');
			bubbleText.text = sbSign.ToString();

			// Checked after appending, so the text grows ?, ??, ???, ???? before the countdown
			// takes over.
			if (sbSign.Length > 3)
			{
				CancelInvoke("ShowSign");
				InvokeRepeating("ShowRevertSign", 0, SignAppearInterval);
			}
		}

		private void ShowRevertSign()
		{
			MakeTextBubbleBig();
			sbSign.Remove(sbSign.Length-1, 1);
			bubbleText.text = sbSign.ToString();

			if (sbSign.Length == 0)
			{
				CancelInvoke("ShowRevertSign");
				// One more 0.2 second interval passes after the text empties before
				// OnBubbleWaitComplete fires.
				Invoke("OnDelayBubbleWaitComplete", SignAppearInterval);
			}
		}

		private void OnDelayBubbleWaitComplete()
		{
			WindowModelHelper.safeCall(OnBubbleWaitComplete);
		}

		private void MoveGiftBoxToCenter()
		{
			Vector3 startPos = giftBoxAnimator.transform.position;
			Vector3 endPos = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));

			Vector3 startScale = giftBoxAnimator.transform.localScale;
			// The box grows to four times its scale over the same 0.8 seconds as its flight.
			Vector3 endScale = startScale * 4f;

			giftBoxAnimator.gameObject.Tween("MoveScale", startScale,endScale,0.8f, TweenScaleFunctions.Linear, (ITween<Vector3> res) => {
				giftBoxAnimator.transform.localScale = res.CurrentValue;
			},null);
			giftBoxAnimator.gameObject.Tween("flyToCenter", startPos, endPos, 0.8f, TweenScaleFunctions.Linear, (ITween<Vector3> res) =>
			{
				giftBoxAnimator.transform.position = res.CurrentValue;
			}, (ITween<Vector3> res) => {
				// Opening waits for the flight to finish; its gift_box_open_complete label then
				// fires OnGiftAnimationComplete.
				giftBoxAnimator.SetBool("open", true);
			});
		}

		public void StopAnimator()
		{
			animator.ResetAnimators();
		}
	}
}
