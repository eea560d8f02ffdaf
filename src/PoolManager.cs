/*
 * Keeps a static registry of prefab pools keyed by prefab name, filled from the inspector list by
 * the first manager's Awake. Static Spawn and Despawn route a request to a pool by name or by the
 * PrefabName of the object's PoolObject. Update polls each pool every frame. The static lists
 * ActiveObjects and NetActiveObjects back the network-ID lookup, DespawnAll and NetReplicateAll,
 * which this class reads and prunes but never fills.
 */
using UnityEngine;
using System.Collections.Generic;

public class PoolManager : MonoBehaviour
{
	/// <summary>
	/// The registry is static, so it outlives any single manager and is shared by all callers.
	/// </summary>
	private static Dictionary<string, PrefabPool> Pools = new Dictionary<string, PrefabPool>();
	public static List<GameObject> ActiveObjects = new List<GameObject>();
	public static List<GameObject> NetActiveObjects = new List<GameObject>();
	
	private static PoolManager s_instance = null;
	public static PoolManager Instance
	{
		get
		{
			return PoolManager.s_instance;
		}
		private set
		{
			PoolManager.s_instance = value;
		}
	}
	
	public List<PrefabPool> PrefabPoolCollection;
	
	void Awake()
	{
		// A second manager destroys itself, and its pools never register.
		if (PoolManager.Instance != null)
		{
			Destroy(gameObject);
			return;
		}
		else
		{
			PoolManager.Instance = this;
			
			InitializePrefabPools();
		}
	}
	
	private void InitializePrefabPools()
	{
		if (PrefabPoolCollection == null)
		{
			return;
		}
		
		foreach (PrefabPool pool in PrefabPoolCollection)
		{
			// Entries with no pool or no prefab are skipped instead of failing.
			if (pool == null || pool.Prefab == null)
			{
				continue;
			}
			
			pool.Awake();
			// A pool already registered under the same prefab name is replaced by this one.
			PoolManager.Pools[pool.Prefab.PrefabName] = pool;
			PoolManager.print("Add prefab pool: " + pool.Prefab.PrefabName);
		}
	}
	
	public static bool PoolExists(string name)
	{
		return PoolManager.Pools.ContainsKey(name);
	}
	
	public static bool PoolExists(GameObject go)
	{
		PoolObject po = go.GetComponent<PoolObject>();
		return po != null && PoolManager.Pools.ContainsKey(po.PrefabName);
	}
	
	public static PoolObject GetPrefabPoolObject(string name)
	{
		PrefabPool pool = null;
		PoolManager.Pools.TryGetValue(name, out pool);
		return pool != null ? pool.Prefab : null;
	}
	
	public static GameObject Spawn(string name, bool activate, RPCDestination _RPCDest, params object[] parameters)
	{
		PrefabPool pool;
		if (PoolManager.Pools.TryGetValue(name, out pool))
		{
			return pool.Spawn(activate, _RPCDest, parameters);
		}
		
		return null;
	}
	
	public static GameObject Spawn(GameObject go, bool activate, RPCDestination _RPCDest, params object[] parameters)
	{
		// The name comes from the PoolObject on the given object, and null is returned when the
		// object has none or its pool is not registered.
		PoolObject po = go.GetComponent<PoolObject>();
		if (po != null && PoolExists(po.PrefabName))
		{
			return PoolManager.Pools[po.PrefabName].Spawn(activate, _RPCDest, parameters);
		}
		
		return null;
	}
	
	public static void Despawn(GameObject go)
	{
		if (go == null)
		{
			Debug.LogError("Trying to despawn a null object");
			return;
		}
		
		PoolObject po = go.GetComponent<PoolObject>();
		if (po != null)
		{
			// The pool named by the PoolObject must be registered, since the dictionary indexer
			// throws otherwise; objects without a PoolObject are ignored.
			PoolManager.Pools[po.PrefabName].Despawn(go);
		}
	}

	// USEFUL for finding prefab objects synchronized over network
	public static GameObject FindGameObjectByNetworkViewID(NetworkViewID viewID)
	{
		// Returns the first active object whose NetworkView has this ID, or null.
		return ActiveObjects.Find( go => go.GetComponent<NetworkView>() && go.GetComponent<NetworkView>().viewID == viewID );
	}
	
	public static void DespawnAll(int mask=-1)
	{
		for(int i=0; i<ActiveObjects.Count; ++i)
		{
			// Null entries are pruned in place, with i stepped back so the shifted entry is still
			// checked.
			if (ActiveObjects[i] == null)
			{
				Debug.LogError("Null object in PoolManager::ActiveObjects");
				ActiveObjects.RemoveAt(i);
				--i;
			}
			else
			{
				PoolObject po = ActiveObjects[i].GetComponent<PoolObject>();
				if (po.ShouldDespawnAll(mask))
				{
					Despawn(ActiveObjects[i]);
					--i;
				}
			}
		}
	}
	
	void Update()
	{
		foreach (PrefabPool pool in PrefabPoolCollection)
		{
			pool.Poll();
		}
	}
	
	public void NetReplicateAll(RPCDestination rpcdest,int mask=-1)
	{
		Utility.Log("NetReplicateAll START: "+NetActiveObjects.Count);
		
		for(int i=0; i<NetActiveObjects.Count; ++i)
		{
			PoolObject po = NetActiveObjects[i].GetComponent<PoolObject>();
			// Each object's ShouldReplicateAll decides whether the mask selects it, and the
			// default mask is -1.
			if (po.ShouldReplicateAll(mask))
			{
				po.NetReplicate(rpcdest);
			}
		}
		
		Utility.Log("NetReplicateAll END "+NetActiveObjects.Count);
	}
}
