namespace Kitchen
{
	using Engine;
	using kitchenLib;

	/// <summary>
	/// Result screen of a lost level: Game hands it the level and reads back the friend to challenge.
	/// </summary>
	public interface IFailLevelModel : IWindowModel
	{
		string challengeUid { get; }
		void setLevelData(StartKitchenData startKitchenData, KitchenResult kitchenResult);
	}
}
