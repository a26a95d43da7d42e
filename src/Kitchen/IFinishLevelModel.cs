namespace Kitchen
{
	using Engine;
	using kitchenLib;

	/// <summary>
	/// Result screen of a won level: Game hands it the level and reads back the friend to challenge.
	/// </summary>
	public interface IFinishLevelModel : IWindowModel
	{
		string challengeUid { get; }
		void setLevelData(StartKitchenData startKitchenData, KitchenResult kitchenResult);
	}
}
