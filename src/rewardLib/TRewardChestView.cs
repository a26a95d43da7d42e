/*
 * Animator-backed chest view: plays states by name, shows the quantity in a Text, forwards mouse
 * releases to onClick, and runs a one-shot callback when the "open_end" frame label arrives.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace rewardLib
{
	public class TRewardChestView : MonoBehaviour
	{
		public const string field_quantity = "quantity";

		[SerializeField] private Animator animator;

		[SerializeField] private Text text;

		private Action OnAnimationCompleteCallback;

		private int _quantity;

		public Action onClick;

		/// <summary>
		/// The callback is cleared after it runs, so it fires at most once per gotoAndPlay.
		/// </summary>
		public void OnEnterFrameHandler(string frameLabel)
		{
			switch (frameLabel)
			{
			case "open_end":
				if (OnAnimationCompleteCallback != null)
				{
					OnAnimationCompleteCallback();
					OnAnimationCompleteCallback = null;
				}
				break;
			}
		}

		public void gotoAndPlay(string animState, Action onFinished = null)
		{
			// Replaces any pending callback, and passing none clears it.
			OnAnimationCompleteCallback = onFinished;
			animator.Play(animState);
		}

		public void gotoAndStop(string anim)
		{
			animator.Play(anim);
		}

		public void stop()
		{
			animator.StopPlayback();
		}

		public int quantity
		{
			get
			{
				return _quantity;
			}
			set
			{
				// The text is written only when the value changes, so the starting value 0 is
				// never displayed.
				if (_quantity != value)
				{
					int old = _quantity;
					_quantity = value;
					OnChanged("quantity", old, _quantity);
				}
			}
		}

		private void OnChanged(string fieldQuantity, int old, int cur)
		{
            if (text != null)
			{
				text.text = cur.ToString();
			}
		}

		/// <summary>
		/// Unity calls this when a mouse button is released over this object's collider.
		/// </summary>
		private void OnMouseUp()
		{
			if (onClick != null)
			{
				onClick();
			}
		}
	}
}
