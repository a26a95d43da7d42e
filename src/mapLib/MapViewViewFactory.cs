/*
 * Creates map views by id: the constructor loads an array of prefab names from config/maps.json,
 * and Create instantiates the prefab at that index through the resource manager.
 */
using Engine;
using mapLib.Interfaces;
using UnityEngine;
using Zenject;

namespace mapLib
{
	public class MapViewViewFactory : Factory<int,TMapView>, ITMapViewFactory
	{
		readonly IResourceManager _resourceManager;
		private string[] _mapPrefabs;

		public MapViewViewFactory(IResourceManager resourceManager)
		{
			_resourceManager = resourceManager;

			var objMapConfig = "config/maps.json";
			_mapPrefabs = Utils.loadObjectFromJson<string[]>(objMapConfig,resourceManager);
		}

		public new TMapView Create(int mapId)
		{
			return _resourceManager.createInstanceAndGetComponent<TMapView>(_mapPrefabs[mapId]);
		}
	}
}
