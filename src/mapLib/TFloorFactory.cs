/*
 * Zenject factory that creates a TFloor from a zones controller, its map and an int.
 */
using Zenject;

namespace mapLib
{
	public class TFloorFactory : Factory<ZonesController, TMap,int, TFloor>
	{
	}
}
