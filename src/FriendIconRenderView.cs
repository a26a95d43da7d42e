/*
 * Nested prefab whose instanceUpdated hook does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
public class FriendIconRenderView : NestedPrefab {

	protected override void instanceUpdated() {
	}

}
