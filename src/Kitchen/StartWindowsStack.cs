namespace Kitchen
{
	using System;
	using System.Collections;
	using Engine;
	using Models;

	/// <summary>
	/// The windows that greet the player once the start screen's "play" leads to the map, one
	/// after another: the birthday greeting when the server sets its flag ("u.x"), today's daily
	/// bonus when the server sent one ("da"), then the first offer when the server asks for it
	/// ("fe"). Each waits until the previous one is closed.
	/// </summary>
	public class StartWindowsStack
	{
		private readonly IUIManager _uiManager;
		private readonly IMUser _user;

		public StartWindowsStack(IUIManager uiManager, IMUser user)
		{
			_uiManager = uiManager;
			_user = user;
		}

		/// <summary>
		/// Runs as a coroutine; onDone is called after the last window has closed.
		/// </summary>
		public IEnumerator start(Action onDone)
		{
			if (_user.needShowBDWin > 0)
			{
				yield return _uiManager.showWindow(typeof(THappyBirthdayWindow));
			}
			if (_user.dailyBonusData != null && _user.dailyBonusData.IsObject)
			{
				yield return _uiManager.showWindow(typeof(TDailyBonusWindow)).setData(_user.dailyBonusData);
			}
			if (_user.openFirstOffer && _user.firstOffer.Count > 0)
			{
				yield return _uiManager.showWindow(typeof(FirstOfferPopup)).setData(_user.firstOffer);
			}
			onDone();
		}
	}
}
