/*
 * Shows how much VIP time is left on a top-bar button and counts it down once a second. Start
 * turns the expiry timestamp in the user's vipStatusInfo into seconds left, stored in the static
 * vipTime. It then starts a 1000 ms timer. Each tick decrements vipTime and refreshes the text
 * until it runs out; then the timer stops and the non-VIP layout returns. setNewTime and
 * setNewEndDate restart the timer with a new value. Separately, coroutines and a tween scale the
 * clip panel down and back up in a loop until the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using Zenject;
using Engine;
using Engine.Localization;
using utils;
using app;
using Models;
using Engine.Time;
using DigitalRuby.Tween;
using UnityEngine.UI;

namespace Kitchen
{
	public class TVipStatus : MonoBehaviour
	{	
		
		/// <summary>
		/// Assigned in Start and cleared in OnDestroy, so it is null before Start runs and after
		/// destruction.
		/// </summary>
		public static TVipStatus instance;
		
		[Inject]
		private ILog _log;
		
		[Inject]
		private readonly ITimersManager _timersManager;
		
		[Inject]
		private readonly IUIManager _uiManager;
		
		[Inject]
		private ITime _time;
		
		[Inject]
		private ILocalization _localization;

		[SerializeField]
		private GameObject _panelClip;
		
		[SerializeField]
		private GameObject _timerPanel;
		
		[SerializeField]
		private GameObject _buttonCrown;

		[SerializeField]
		private Text _timerText;

		[SerializeField]
		private Text _becomeText;
	
		private Timer _timer;

		/// <summary>
		/// Seconds of VIP left, shared statically. Zero or below counts as no VIP: onPress then
		/// opens the buy window, and twinkleShow uses its shorter delay.
		/// </summary>
		public static long vipTime = 0;
		private int _t = 0;
		
		private FloatTween scaleTween;
		private Coroutine hideCoroutine;
		private Coroutine showCoroutine;


		private void Start()
		{
			
			instance = this;
			
			// The non-VIP layout is set first, so a null vipStatusInfo, a missing "c" or a
			// non-positive expiry leaves it in place.
			graphicsUpdate(false);
			if (Game.instance.user.vipStatusInfo != null && Game.instance.user.vipStatusInfo.hasOwnProperty ("c") && Game.instance.user.vipStatusInfo["c"].toLong() > 0)
			{
				// Example: expiry 1000100 with the current unix time at 1000000 gives vipTime 100
				// seconds.
				vipTime = Game.instance.user.vipStatusInfo["c"].toLong() - _time.unixTimeStamp();
				graphicsUpdate(true);
			}
			update();
	        				
			_timer = _timersManager.createTimer(1000);
			_timer.onTimer = timerHandler;
			_timer.start();			

			hideCoroutine = StartCoroutine(twinkleHide());
		}

		public void setNewTime(long newVipTime)
		{
			vipTime = newVipTime;
			update();
			graphicsUpdate(true);
			
			// The old timer is stopped before a new one is created; otherwise two timers would
			// each decrement vipTime every second.
			if (_timer != null)
			{
				_timer.stop();
			}
			
			_timer = _timersManager.createTimer(1000);
			_timer.onTimer = timerHandler;
			_timer.start();
		}

		public void setNewEndDate(long newDateTime)
		{
			// Converts an absolute unix end time into seconds left. An end date in the past gives
			// a negative value, and the first tick then stops the timer and hides the panel.
			long time = newDateTime - _time.unixTimeStamp();
			setNewTime(time);
		}

		private void timerHandler(TimerEvent e)
		{
			if (vipTime > 0)
			{
				// One decrement per 1000 ms tick. When vipTime reaches 0, the next tick takes the
				// else branch.
				vipTime --;
				update();
			}
			else
			{
				_timer.stop();
				graphicsUpdate(false);
			}
		}

		private void update()
		{
			if (vipTime > 0)
			{
				_timerText.text = vipTime.SecToTime(false, _localization);
				_log.logFormat("timer: " + vipTime.SecToTime(false, _localization));
			}
		}
		
		private void graphicsUpdate(bool active = true)
		{
			_timerPanel.SetActive(active);
			// The crown sits at x = -15 while the timer panel is shown and at x = 12 while it is
			// hidden; y is kept.
			_buttonCrown.transform.localPosition = new Vector2(active ? -15 : 12, _buttonCrown.transform.localPosition.y);
			
			_becomeText.gameObject.SetActive(!active);
		}
		
		public void onPress()
		{
			_uiManager.showWindow(vipTime > 0 ? typeof(TUseVipStatus) : typeof(TBuyVipStatus));
		}

		private void twinkle(bool scaleDown)
		{
			if (scaleDown)
			{
				if (hideCoroutine != null)
				{
					StopCoroutine(hideCoroutine);
				}
				hideCoroutine = StartCoroutine(twinkleHide());
			} else
			{
				if (showCoroutine != null)
				{
					StopCoroutine(showCoroutine);
				}
				showCoroutine = StartCoroutine(twinkleShow());
			}
		}

		private IEnumerator twinkleHide()
		{
			yield return new WaitForSeconds(4f);
			twinkleTween(true);
		}
		
		private IEnumerator twinkleShow()
		{
			yield return new WaitForSeconds(vipTime > 0 ? 20f : 4f);
			twinkleTween(false);
		}
		
		private void twinkleTween(bool scaleDown)
		{
			// Scales from 1 to 0 when scaleDown is set, otherwise from 0 to 1, over 0.5 s. The
			// completion callback starts the opposite phase. This gives a loop: wait 4 s, shrink,
			// stay hidden 20 s (with VIP) or 4 s (without), grow, wait 4 s, shrink again.
			scaleTween = _panelClip.gameObject.Tween("button", scaleDown ? 1f : 0f, scaleDown ? 0f : 1f, 0.5f, TweenScaleFunctions.Linear, (t) =>
				{
					_panelClip.transform.localScale = new Vector3(t.CurrentValue, t.CurrentValue);
				}, (t) =>
				{
					scaleTween = null;
					twinkle(!scaleDown);
				});
		}
		
		private void OnDestroy()
		{
			if (_timer != null)
			{
				_timer.stop();
			}
			
			instance = null;
			
			// Both coroutines and any running tween are stopped, so the twinkle loop cannot
			// reschedule itself after destruction.
			if (hideCoroutine != null)
			{
				StopCoroutine(hideCoroutine);
			}
			if (showCoroutine != null)
			{
				StopCoroutine(showCoroutine);
			}
			
			if (scaleTween != null)
			{
				scaleTween.Stop(TweenStopBehavior.DoNotModify);
			}
			
			scaleTween = null;
		}
	}
}
