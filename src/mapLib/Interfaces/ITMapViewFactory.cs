namespace mapLib.Interfaces
{
	/// <summary>
	/// Makes the view of map page mapId (its prefab from config/maps.json).
	/// </summary>
	public interface ITMapViewFactory
	{
		TMapView Create(int mapId);
	}
}
