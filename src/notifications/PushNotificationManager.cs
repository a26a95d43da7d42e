/*
 * Schedules local push notifications whose text comes from localized keys, and cancels them while
 * the app is in use. Losing focus or being paused schedules the reminder set, while regaining
 * focus or resuming clears pending notifications, so reminders count from the moment the player
 * leaves. Each notification kind has two numbers: a message code, which picks the localization
 * key, and a separate platform notification id, which is what clearNotifications cancels. Every
 * send goes through send, which adds the localized game title and converts the delay from seconds
 * to milliseconds.
 */
using UnityEngine;
using System.Collections.Generic;
using Zenject;
using Engine.Localization;
using Engine.Time;
using System;
using Xmls;
using Social;

namespace notifications
{
	public sealed class PushNotificationManager : IPushNotificationManager
	{
		private const string KEY_DAILY_RECEIVE_TIME = "drt";

		/// <summary>
		/// Message codes for the day reminders equal their day counts, which
		/// sendScheduledNotifications also uses as multipliers of DAY_IN_SECONDS.
		/// </summary>
		private const int ONE_DAY_TIME = 1;
		private const int THREE_DAYS_TIME = 3;
		private const int SEVEN_DAYS_TIME = 7;
		private const int DAILY_BONUS = 10;
		private const int FRIENDS_HELP = 11;
		private const int DYNAMIC_SALE = 12;
		private const int PRODUCTS_RESTORED = 13;

		/// <summary>
		/// Platform notification ids, listed again in notificationsIds so that clearNotifications
		/// can cancel each one.
		/// </summary>
		private const int ONE_DAY_TIME_NID = 1;
		private const int THREE_DAYS_TIME_NID = 2;
		private const int SEVEN_DAYS_TIME_NID = 3;
		private const int DAILY_BONUS_NID = 4;
		private const int FRIENDS_HELP_NID = 5;
		private const int DYNAMIC_SALE_NID = 6;
		private const int PRODUCTS_RESTORED_NID = 7;

		private readonly ILocalization _localization;
		private readonly ITime _time;
        private readonly ActionsXmlWrapper _actionsXML;
        private readonly ISocialManager _socialManager;

		private int DAY_IN_SECONDS = 1 * (24 * 60 * 60);
		/// <summary>
		/// Delay in seconds used by the immediate sends, so they fire one second after scheduling.
		/// </summary>
		private int IMMEDIATELY = 1;
		List<Action> delayedTestNotifications = new List<Action>();
        public PushNotificationManager( ILocalization localization, ITime time, ISocialManager socialManager, ActionsXmlWrapper actionsXml, app.IUnityApplicationDelegate unityAppDelegate)
		{
			this._localization = localization;
			this._time = time;
			this._actionsXML = actionsXml;
			this._socialManager = socialManager;
			unityAppDelegate.OnOnApplicationPause += UnityAppDelegate_OnOnApplicationPause;
			unityAppDelegate.OnOnApplicationFocus += UnityAppDelegate_OnOnApplicationFocus;
		}

        private int[] notificationsIds = { 1, 2, 3, 4, 5, 6, 7 };

        public void init()
        {
            clearNotifications();
            sendScheduledNotifications();
        }

        public void clearNotifications()
		{
            NotificationController.ClearNotifications();
            for (int i = 0; i < notificationsIds.Length; i++)
            {
                NotificationController.CancelNotification(notificationsIds[i]);
            }
            Debug.Log("Notifications cleared \n " + System.DateTime.Now.ToString("O"));
		}

		private void UnityAppDelegate_OnOnApplicationPause( bool pause )
		{
			if (pause)
			{
				sendScheduledNotifications();
			} else
            {
                clearNotifications();
            }
		}

		private void UnityAppDelegate_OnOnApplicationFocus( bool focus )
		{
			if (!focus)
			{
				sendScheduledNotifications();
			} else
            {
                clearNotifications();
            }
		}

        public void sendScheduledNotifications() { 
            send(getMessageById(ONE_DAY_TIME), ONE_DAY_TIME_NID, DAY_IN_SECONDS);
            // Three days becomes 3 * 86400 = 259200 seconds, and seven days becomes 604800
            // seconds.
            send(getMessageById(THREE_DAYS_TIME), THREE_DAYS_TIME_NID, (THREE_DAYS_TIME * DAY_IN_SECONDS));
            send(getMessageById(SEVEN_DAYS_TIME), SEVEN_DAYS_TIME_NID, (SEVEN_DAYS_TIME * DAY_IN_SECONDS));
            // PlayerPrefs.GetInt returns 0 for a missing key, so the daily bonus reminder is
            // skipped until a receive time has been stored. It is also skipped whenever the player
            // is logged in to the social service.
            int lastDailyBonusGetTime = PlayerPrefs.GetInt(KEY_DAILY_RECEIVE_TIME);
            if (lastDailyBonusGetTime > 0 && !_socialManager.isLoggedIn) {
                // The difference between the current timestamp and the stored value is treated as
                // milliseconds and turned into whole seconds; for example, a difference of 3600000
                // becomes a delay of 3600.
                int seconds = (int) TimeSpan.FromMilliseconds(_time.unixTimeStamp() - lastDailyBonusGetTime).TotalSeconds;
                send(getMessageById(DAILY_BONUS), DAILY_BONUS_NID, seconds);
            }
            // The sale reminder is scheduled only when the actions data reports a positive time
            // until action 105 starts, and that time is used directly as the delay in seconds.
            int activeSaleTiming = _actionsXML.getTimeToStartAction("105");
            if (activeSaleTiming > 0) {
                    send(getMessageById(DYNAMIC_SALE), DYNAMIC_SALE_NID, activeSaleTiming);
            }
        }

        public void sendOneDayNotif()
        {
            send("test:"+getMessageById(ONE_DAY_TIME), ONE_DAY_TIME_NID, IMMEDIATELY);
        }

        public void sendThreeDaysNotif()
        {
            send("test:"+getMessageById(THREE_DAYS_TIME), THREE_DAYS_TIME_NID, IMMEDIATELY);
        }

        public void sendSevenDaysNotif()
        {
            send("test:"+getMessageById(SEVEN_DAYS_TIME), SEVEN_DAYS_TIME_NID, IMMEDIATELY);
        }

        public void sendDailyBonusAvailable()
        {
            send(getMessageById(DAILY_BONUS), DAILY_BONUS_NID, IMMEDIATELY);
        }

        public void sendFriendsHelpGot()
        {
            send(getMessageById(FRIENDS_HELP), FRIENDS_HELP_NID, IMMEDIATELY);
        }

        public void sendSaleStarted()
        {
            send(getMessageById(DYNAMIC_SALE), DYNAMIC_SALE_NID, IMMEDIATELY);
        }

        public void sendProductsRestored()
        {
            send(getMessageById(PRODUCTS_RESTORED), PRODUCTS_RESTORED_NID, IMMEDIATELY);
        }

        private void send(string message, int id, int time)
		{
			string title = getTitle();
			Color32 color = new Color32(255, 255, 255, 255);
			// The delay is widened to long before multiplying by 1000, so delays past about 24.8
			// days (int.MaxValue milliseconds) do not overflow.
			int res = NotificationController.SendNotification(id,
						(long)time * 1000,
						title,
						message,
						color,
						true, true, true,
						"app_icon",
						null,
						"default");

            Debug.Log("Notification sent : " + res + " \n " + id + " \n " + message + " \n time : " + time + " \n " + System.DateTime.Now.ToString("O"));
		}

		private string getTitle(){
            if (_localization == null) {
                return "";
            }
			return _localization["GAME_TITLE"];
        }

		private string getMessageById(int days){
			// With integer arguments the upper bound is exclusive, so the suffix is 1 or 2 and one
			// of two message variants is picked at random.
			int randomIndexNotif = UnityEngine.Random.Range(1, 3);
			String message = "";
			switch(days){
				case ONE_DAY_TIME:
					message = String.Format("PUSH_ONE_DAY_LEFT_DESC_{0}", randomIndexNotif);
					break;
				case THREE_DAYS_TIME:
					message = String.Format("PUSH_THREE_DAYS_LEFT_DESC_{0}", randomIndexNotif);
					break;
				case SEVEN_DAYS_TIME:
					message = String.Format("PUSH_SEVEN_DAYS_LEFT_DESC_{0}", randomIndexNotif);
					break;
				case DAILY_BONUS:
					message = String.Format("PUSH_DAILYBONUS_DESC_{0}", randomIndexNotif);
					break;
				case FRIENDS_HELP:
					message = String.Format("PUSH_FRIENDS_HELP_DESC_{0}", randomIndexNotif);
					break;
				case DYNAMIC_SALE:
					message = String.Format("PUSH_SALE_DESC_{0}", randomIndexNotif);
					break;
				case PRODUCTS_RESTORED:
					message = String.Format("PUSH_PRODUCTS_RESTORED_DESC_{0}", randomIndexNotif);
					break;
			}
            if (_localization == null) {
                return "";
            }
            return _localization[message];
		}

		}

	}
