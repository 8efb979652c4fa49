/*
 * Keeps a stack of inactive child objects for reuse. GetNext pops the last one and activates it.
 * AddToPool pushes an object back only if it is inactive.
 */
using System.Collections.Generic;
using UnityEngine;

public class SmarterPool : GameBaseBehaviour
{
	private List<GameObject> availableObjects;

	protected override void Awake()
	{
		base.Awake();
		// While deserializing, building the list is deferred to OnDeserialized.
		if (!LevelSerializer.IsDeserializing)
		{
			Initialize();
		}
	}

	private void OnDeserialized()
	{
		Initialize();
	}

	private void Initialize()
	{
		availableObjects = new List<GameObject>();
		// Only children inactive at this moment count as available; active ones join later through
		// AddToPool.
		for (int i = 0; i < CachedTransform.childCount; i++)
		{
			GameObject child = CachedTransform.GetChild(i).gameObject;
			if (!child.activeSelf)
			{
				availableObjects.Add(child);
			}
		}
	}

	public GameObject GetNext()
	{
		if (availableObjects == null || availableObjects.Count == 0)
		{
			return null;
		}
		int index = availableObjects.Count - 1;
		GameObject result = availableObjects[index];
		availableObjects.RemoveAt(index);
		result.SetActive(true);
		return result;
	}

	public bool AddToPool(GameObject go)
	{
		if (availableObjects == null)
		{
			availableObjects = new List<GameObject>();
		}
		if (!go.activeSelf)
		{
			availableObjects.Add(go);
			return true;
		}
		return false;
	}
}
