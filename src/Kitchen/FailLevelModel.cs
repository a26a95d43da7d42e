namespace Kitchen
{
	using Engine;
	using kitchenLib;

	/// <summary>
	/// Holds the lost level and closes the screen with the player's choice.
	/// </summary>
	public class FailLevelModel : IFailLevelModel
	{
		/// <summary>
		/// type is one of the RESULT_* strings Game.processLose handles.
		/// </summary>
		public class Result
		{
			public const string CANCEL = "RESULT_CANCEL";
			public const string REPLAY = "RESULT_REPLAY";

			public readonly string type;

			public Result(string type)
			{
				this.type = type;
			}
		}

		private readonly IUIManager _uiManager;

		public FailLevelModel(IUIManager uiManager)
		{
			_uiManager = uiManager;
		}

		public StartKitchenData startKitchenData { get; private set; }
		public KitchenResult kitchenResult { get; private set; }
		public string challengeUid { get; private set; }

		public void init() { }

		public void destroy() { }

		public void setLevelData(StartKitchenData startKitchenData, KitchenResult kitchenResult)
		{
			this.startKitchenData = startKitchenData;
			this.kitchenResult = kitchenResult;
		}

		public void close(string type)
		{
			_uiManager.closeWindow(this, new Result(type));
		}
	}
}
