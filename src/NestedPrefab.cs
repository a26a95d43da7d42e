/*
 * Spawns a copy of prefab under its own transform on Awake, both in the editor and at runtime. The
 * copy goes through the static Zenject container, shared by every instance, when one is set, and
 * through plain Instantiate otherwise. Outside play mode, the previous flagged copy is destroyed
 * first and the new copy is flagged so it is left out of saved scenes. The instanceUpdated hook
 * then runs.
 */
using UnityEngine;
using Zenject;

[ExecuteInEditMode]
public class NestedPrefab : MonoBehaviour
{
	public GameObject prefab;
	public static DiContainer container;

	public GameObject instance { get; private set; }

	private void Awake()
	{
		create();
	}

	private void create()
	{
		if (!Application.isPlaying)
		{
			foreach (Transform child in transform)
			{
				if ((child.gameObject.hideFlags & HideFlags.DontSaveInEditor) != 0)
				{
					DestroyImmediate(child.gameObject);
					break;
				}
			}
		}

		if (prefab == null)
		{
			return;
		}
		
		if (container != null)
		{
			instance = container.InstantiatePrefab(prefab, transform);
		}
		else
		{
			instance = Instantiate(prefab, transform);
		}

		instance.transform.localPosition = Vector3.zero;

		if (!Application.isPlaying)
		{
			foreach (Transform t in instance.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject.hideFlags = HideFlags.DontSaveInEditor;
			}
		}
		
		instanceUpdated();
	}

	protected virtual void instanceUpdated()
	{
		
	}
}
