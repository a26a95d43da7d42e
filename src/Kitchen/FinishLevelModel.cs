namespace Kitchen
{
	using System.Collections.Generic;
	using Engine;
	using kitchenLib;
	using Social;

	/// <summary>
	/// Holds the won level and closes the result screen with the player's choice.
	/// </summary>
	public class FinishLevelModel : IFinishLevelModel
	{
		/// <summary>
		/// type is one of the RESULT_* strings Game.processWin handles; afterLocId is the location
		/// the shop returns to.
		/// </summary>
		public class Result
		{
			public const string CANCEL = "RESULT_CANCEL";
			public const string NEXT = "RESULT_NEXT";
			public const string SHOP = "RESULT_SHOP";
			public const string INVITE = "RESULT_INVITE";
			public const string CHALLANGE = "RESULT_CHALLANGE";

			public readonly string type;
			public readonly int afterLocId;

			public Result(string type, int afterLocId = -1)
			{
				this.type = type;
				this.afterLocId = afterLocId;
			}
		}

		private readonly IUIManager _uiManager;
		private readonly ISocialManager _socialManager;

		public FinishLevelModel(IUIManager uiManager, ISocialManager socialManager)
		{
			_uiManager = uiManager;
			_socialManager = socialManager;
		}

		public StartKitchenData startKitchenData { get; private set; }
		public KitchenResult kitchenResult { get; private set; }
		public string challengeUid { get; private set; }

		public bool isFbConnected
		{
			get { return _socialManager.isLoggedIn; }
		}

		/// <summary>
		/// The location id of the won level.
		/// </summary>
		public int level
		{
			get { return startKitchenData.location.id; }
		}

		public void init() { }

		public void destroy() { }

		public void setLevelData(StartKitchenData startKitchenData, KitchenResult kitchenResult)
		{
			this.startKitchenData = startKitchenData;
			this.kitchenResult = kitchenResult;
		}

		public List<RewardData> getRewards()
		{
			var r = kitchenResult;
			return FinishLevelWindow.calculateBonus(r.loc, r.stars, r.firstTime, r.addKeys, r.gold);
		}

		public void challenge(string uid)
		{
			challengeUid = uid;
			close(new Result(Result.CHALLANGE));
		}

		public void close(Result result)
		{
			_uiManager.closeWindow(this, result);
		}
	}
}
