using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Marks an object as pooled: PrefabName names its pool, and the masks say which DespawnAll and
/// NetReplicateAll calls take it in.
/// </summary>
public class PoolObject : MonoBehaviour
{
	/// <summary>
	/// The pool's key; copies keep it, whatever their object names become.
	/// </summary>
	public string PrefabName = string.Empty;

	/// <summary>
	/// Taken in by DespawnAll and NetReplicateAll when any bit matches their mask.
	/// </summary>
	public int DespawnAllMask = -1;
	public int ReplicateAllMask = -1;

	/// <summary>
	/// The parameters of the last Spawn, sent again with every replication.
	/// </summary>
	[HideInInspector]
	public object[] SpawnParameters = new object[0];

	public bool ShouldDespawnAll(int mask)
	{
		return (DespawnAllMask & mask) != 0;
	}

	public bool ShouldReplicateAll(int mask)
	{
		return (ReplicateAllMask & mask) != 0;
	}

	/// <summary>
	/// The server sends the pool name, place, rotation, active state and spawn parameters of this
	/// object to the given players or RPC mode, through the object's NetworkView.
	/// </summary>
	public void NetReplicate(RPCDestination rpcdest)
	{
		NetworkView view = GetComponent<NetworkView>();
		if (rpcdest == null || view == null || !Network.isServer)
		{
			return;
		}

		List<object> args = new List<object>();
		args.Add(PrefabName);
		args.Add(transform.position);
		args.Add(transform.rotation);
		args.Add(gameObject.activeSelf);
		args.AddRange(SpawnParameters);

		if (rpcdest.isPlayer)
		{
			for (int i = 0; i < rpcdest.aPlayer.Length; i++)
			{
				view.RPC("RPC_OnNetReplicate", rpcdest.aPlayer[i], args.ToArray());
			}
		}
		else
		{
			view.RPC("RPC_OnNetReplicate", rpcdest.rpcMode, args.ToArray());
		}
	}
}
