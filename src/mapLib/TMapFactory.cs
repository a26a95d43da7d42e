/*
 * Zenject factory that creates a TMap from an int.
 */
using UnityEngine;

using Zenject;

namespace mapLib
{
	public class TMapFactory : Factory<int, TMap>
	{
	}
}
