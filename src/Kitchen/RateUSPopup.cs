/*
 * Shows the rate-us window once a won location hits a milestone, unless the player has rated
 * already.
 */
namespace Kitchen
{
	using PopupManagers;
	using UnityEngine;

	public class RateUSPopup : PopupLogicCore
	{
		private int _rateUSCounter;

		public RateUSPopup(PopupActors actors, int locationID) : base(actors)
		{
			Show(locationID);
		}

		public void Show(int locationID)
		{
			WriteWinnerLevelID(locationID);
		}

		const string RATEUS_FLAG = "rateus";
		const string RATEUS_LEVELS = "rateUSLevels";
		const string RATEUS_COUNTER = "rateUSCounter";
		const int FIRST_LEVEL_CHECK_ID = 20;
		const int EACH_LEVEL_CHECK = 15;

		private bool DoesPlayerRatedUS()
		{
			// PlayerPrefs returns 0 for a missing key, so only a stored nonzero value counts as
			// rated.
			return !(PlayerPrefs.GetInt(RATEUS_FLAG) == 0);
		}

		/// <summary>
		/// Each id is appended once to a "_"-separated list in PlayerPrefs, and an id already in
		/// the list returns early. Id 20 shows the window. After that, every 15th id shows it, for
		/// example 35 (35 − 20 = 15, remainder 0), while 25 gives remainder 5 and shows nothing.
		/// </summary>
		private void WriteWinnerLevelID(int mapID)
		{
			if (DoesPlayerRatedUS())
				return;

			string allowedPopupLevels = PlayerPrefs.GetString(RATEUS_LEVELS);
			string mapIDString = "_" + mapID.ToString();

			if (allowedPopupLevels.Contains(mapIDString))
				return;
			else
				allowedPopupLevels += mapIDString;

			int isRepeatingLevel = mapID - FIRST_LEVEL_CHECK_ID;

			PlayerPrefs.SetString(RATEUS_LEVELS, allowedPopupLevels);

			if (isRepeatingLevel == 0)
			{
				_logicActors.uiManager.showWindow(typeof(TRateUSWindow), -1, null);
			}
			else
			{
				// The mapID check keeps ids below 20 out, such as 5, where −15 % 15 is also 0.
				if (mapID > FIRST_LEVEL_CHECK_ID && isRepeatingLevel % EACH_LEVEL_CHECK == 0)
				_logicActors.uiManager.showWindow(typeof(TRateUSWindow), -1, null);
			}
		}
	}
}
