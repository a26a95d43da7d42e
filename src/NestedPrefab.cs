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
		
		instanceUpdated();
	}

	protected virtual void instanceUpdated()
	{
		
	}
}
