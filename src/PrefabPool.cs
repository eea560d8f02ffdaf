using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Copies of one prefab kept for reuse: Spawn hands out a free copy (making one when none is
/// free) and Despawn deactivates it and takes it back.
/// </summary>
[System.Serializable]
public class PrefabPool
{
	public PoolObject Prefab;

	/// <summary>
	/// Copies made up front by Awake.
	/// </summary>
	public int PreloadCount = 4;

	List<GameObject> Free = new List<GameObject>();
	List<GameObject> Used = new List<GameObject>();

	/// <summary>
	/// Names the pool after the prefab when no name is set, then makes the preloaded copies.
	/// </summary>
	public void Awake()
	{
		if (string.IsNullOrEmpty(Prefab.PrefabName))
		{
			Prefab.PrefabName = Prefab.gameObject.name;
		}

		for (int i = Free.Count + Used.Count; i < PreloadCount; i++)
		{
			Free.Add(CreateInstance());
		}
	}

	/// <summary>
	/// Pools outlive scene loads, so their copies do too.
	/// </summary>
	GameObject CreateInstance()
	{
		GameObject go = Object.Instantiate(Prefab.gameObject) as GameObject;
		go.name = Prefab.PrefabName;
		go.SetActive(false);
		Object.DontDestroyOnLoad(go);
		return go;
	}

	/// <summary>
	/// With a destination the copy is also listed as networked and replicated to it.
	/// </summary>
	public GameObject Spawn(bool activate, RPCDestination _RPCDest, params object[] parameters)
	{
		GameObject go = null;
		while (go == null && Free.Count > 0)
		{
			go = Free[Free.Count - 1];
			Free.RemoveAt(Free.Count - 1);
		}
		if (go == null)
		{
			go = CreateInstance();
		}

		Used.Add(go);
		PoolManager.ActiveObjects.Add(go);

		go.SetActive(activate);

		PoolObject po = go.GetComponent<PoolObject>();
		po.SpawnParameters = parameters != null ? parameters : new object[0];
		if (_RPCDest != null)
		{
			PoolManager.NetActiveObjects.Add(go);
			po.NetReplicate(_RPCDest);
		}

		return go;
	}

	/// <summary>
	/// Always drops the object from the active lists, which DespawnAll relies on.
	/// </summary>
	public void Despawn(GameObject go)
	{
		PoolManager.ActiveObjects.Remove(go);
		PoolManager.NetActiveObjects.Remove(go);

		if (Used.Remove(go))
		{
			go.SetActive(false);
			Free.Add(go);
		}
	}

	/// <summary>
	/// Called every frame: forgets copies that were destroyed from outside, e.g. with a parent
	/// that a scene load removed.
	/// </summary>
	public void Poll()
	{
		for (int i = Used.Count - 1; i >= 0; i--)
		{
			if (Used[i] == null)
			{
				PoolManager.ActiveObjects.Remove(Used[i]);
				PoolManager.NetActiveObjects.Remove(Used[i]);
				Used.RemoveAt(i);
			}
		}
		Free.RemoveAll(go => go == null);
	}
}
