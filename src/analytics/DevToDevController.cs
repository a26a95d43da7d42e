/*
 * Connects the game to DevToDev analytics. D2DTypes holds the string keys callers pass in: fifteen
 * post types that postEvent translates into readable post names, and several custom event names.
 * In Start the controller initializes the SDK, starts a session, stores itself in the static
 * instance and subscribes to SocialManager.OnLogin. After a login, the FlashVars user id and a
 * Facebook connection are reported, and OnDestroy unsubscribes and ends the session. The remaining
 * methods forward custom events, purchases, progression starts, posts and user profile data to
 * DevToDev.Analytics.
 */
using System.Collections.Generic;
using UnityEngine;
using Zenject;

namespace analytics
{
	public class D2DTypes {
		public const string TYPE_FB_POST_1 = "typeFbPost1";
		public const string TYPE_FB_POST_2 = "typeFbPost2";
		public const string TYPE_FB_POST_3 = "typeFbPost3";
		public const string TYPE_FB_POST_4 = "typeFbPost4";
		public const string TYPE_FB_POST_5 = "typeFbPost5";
		public const string TYPE_FB_POST_6 = "typeFbPost6";
		public const string TYPE_FB_POST_7 = "typeFbPost7";
		public const string TYPE_FB_POST_8 = "typeFbPost8";
		public const string TYPE_FB_POST_9 = "typeFbPost9";
		public const string TYPE_FB_POST_10 = "typeFbPost10";
		public const string TYPE_FB_POST_11 = "typeFbPost11";
		public const string TYPE_FB_POST_12 = "typeFbPost12";
		public const string TYPE_FB_POST_13 = "typeFbPost13";
		public const string TYPE_FB_POST_14 = "typeFbPost14";
		public const string TYPE_FB_POST_15 = "typeFbPost15";
		public const string CUSTOM__LOCATION_UNLOCK = "Location_unlock";
		public const string CUSTOM__MISSION_COMPLETE = "Mission_complete";
		public const string CUSTOM__CHEST = "Chest";
		public const string CUSTOM__BONUS_LEVEL = "Bonus_level";
		public const string CUSTOM__LEVELTYPE = "LevelType";
		public const string CUSTOM__PRELOADER_LOADING = "Preloader_loading";
		public const string CUSTOM__ITEM_SELECT = "Item_select";
	}
	
	public sealed class DevToDevController : MonoBehaviour
	{
		const string APP_ID = "YOUR_DEVTODEV_APP_ID";
		const string SECRET_KEY = "YOUR_DEVTODEV_SECRET_KEY";
		const string API_KEY = "YOUR_DEVTODEV_API_KEY";

		public static DevToDevController instance;

		/// <summary>
		/// Injected by Zenject and read only in onLoginEvent.
		/// </summary>
		[Inject] FlashVars _flashVars;
		
		void Start ()
		{
			// instance stays null until this Start has run, so callers of the instance methods
			// depend on it.
			instance = this;
			
			DevToDev.Analytics.Initialize(APP_ID, SECRET_KEY); 
			DevToDev.Analytics.ApplicationVersion = Application.version; 
			DevToDev.Analytics.StartSession();	

			// Removed again in OnDestroy, so a destroyed controller does not receive later logins.
			Social.SocialManager.OnLogin += onLoginEvent;
		}

		void onLoginEvent()
		{
			// getVar is given null as its fallback, and the returned value becomes the DevToDev
			// user id through ToString.
			DevToDev.Analytics.UserId = _flashVars.getVar(FlashVars.USER_ID, null).ToString();
			DevToDev.Analytics.SocialNetworkConnect(DevToDev.SocialNetwork.Facebook);
		}

		void OnDestroy()
		{
			Social.SocialManager.OnLogin -= onLoginEvent;

			DevToDev.Analytics.EndSession();
		}


		

		public void customEvent(string type, DevToDev.CustomEventParams cparams)
		{
			DevToDev.Analytics.CustomEvent(type, cparams);
		}

		public void inAppPurchase(string purchaseId, string purchaseType, int purchaseAmount, Dictionary<string, int> values)
		{
			DevToDev.Analytics.InAppPurchase(purchaseId, purchaseType, purchaseAmount, values);
		}

		public static void sendStartProgresstoDevToDev(int locationId)
		{
			// A LocationEventParams is used through the ProgressionEventParams type and marked as
			// not successfully completed.
			DevToDev.ProgressionEventParams locationParams = new DevToDev.LocationEventParams();
			locationParams.SetSuccessfulCompletion(false);
			// Ids are shifted by one, so locationId 0 is logged and reported as progression "1".
			Debug.LogFormat("[d2d] StartProgressionEvent = {0}", locationId+1);
			DevToDev.Analytics.StartProgressionEvent((locationId + 1).ToString(), locationParams);
		}


		public static void postEvent(string type)
		{
			string postType = string.Empty;
			
			// A type not listed here leaves postType empty, and the post is still sent.
			switch(type) {
				case D2DTypes.TYPE_FB_POST_1:
					postType = "Help_friend_supplies";
					break;
				case D2DTypes.TYPE_FB_POST_2:
					postType = "Help_friend_coins";
					break;
				case D2DTypes.TYPE_FB_POST_3:
					postType = "invite_friend";
					break;
				case D2DTypes.TYPE_FB_POST_4:
					postType = "friend_passed";
					break;
				case D2DTypes.TYPE_FB_POST_5:
					postType = "invite_reward";
					break;
				case D2DTypes.TYPE_FB_POST_6:
					postType = "Send_supplies";
					break;
				case D2DTypes.TYPE_FB_POST_7:
					postType = "Mission_complete";
					break;
				case D2DTypes.TYPE_FB_POST_8:
					postType = "New_dish";
					break;
				case D2DTypes.TYPE_FB_POST_9:
					postType = "Episode_end";
					break;
				case D2DTypes.TYPE_FB_POST_10:
					postType = "Daily_bonus";
					break;
				case D2DTypes.TYPE_FB_POST_11:
					postType = "Ask_for_supplies";
					break;
				case D2DTypes.TYPE_FB_POST_12:
					postType = "ask_for_energy";
					break;
				case D2DTypes.TYPE_FB_POST_13:
					postType = "ask_for_help";
					break;
				case D2DTypes.TYPE_FB_POST_14:
					postType = "Bonus_level_end";
					break;
				case D2DTypes.TYPE_FB_POST_15:
					postType = "Level_End";
					break;
			}
			
			DevToDev.Analytics.SocialNetworkPost(DevToDev.SocialNetwork.Facebook, postType);
		}

		public static void setUserData(Models.IMUser user)
		{
			// A null user is ignored.
			if (user == null) return;
			
			// Photo keeps its previous value when imageUrl is null or empty.
			if (!string.IsNullOrEmpty(user.imageUrl))
			{
				DevToDev.Analytics.ActiveUser.Photo = user.imageUrl;
			}
			// Gender 0 maps to Male, and any other value maps to Female.
			DevToDev.Analytics.ActiveUser.Gender = (user.gender == 0) ? DevToDev.Gender.Male : DevToDev.Gender.Female;
			DevToDev.Analytics.ActiveUser.Age = user.age;
			// Levels are reported one-based, so user.level 0 becomes 1.
			DevToDev.Analytics.CurrentLevel(user.level + 1);
		}
	}
}
