/*
 * Declares a map prefab type that adds nothing to NestedPrefab.
 */
using UnityEngine;

public class GirlInMap : NestedPrefab
{

}
