using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
public class AudioNetEventData :MonoBehaviour
{
	[Serializable]
	public class DataPair
	{
		public string Name;
		public IAudioEventData Data;
	}

	public DataPair[] DataArray;
	IDictionary<string, IAudioEventData> DataDictionary = new Dictionary<string, IAudioEventData>(); //used to store sound references

	/// <summary>
	/// Initializes the DataDictionary
	/// </summary>
	void Initialize()
	{
		// Built lazily once. Duplicate or null Names throw on Add.
		if (DataDictionary.Count > 0)
			return;

		// Initialize our data dictionary
		for (int i = 0; i < DataArray.Length; i++)
		{
			DataDictionary.Add(DataArray[i].Name, DataArray[i].Data);
		}
	}

	/// <summary>
	/// Net aware playback
	/// </summary>
	/// <param name="go">Game object.</param>
	/// <param name="rpcmode">Rpcmode.</param>
	/// <param name="t">T.</param>
	/// <param name="name">Name.</param>
	/// <param name="vol">Volume.</param>
	/// <param name="keys">Keys.</param>
	public void NetPlay(GameObject go, RPCMode rpcmode, Transform t, string name, float vol, params string[] keys)
	{

		// Offline, plays locally at once at volume 1.0 whatever vol is. rpcmode is not used on
		// this path.
		if (!(Network.isServer || Network.isClient))
		{
			//singleplayer or non-networked object...acts differently
			NetAudioPlay(go, name, (t == null) ? string.Empty : t.name, 1.0f,
			keys.Length > 0 ? keys[0] : string.Empty
			, keys.Length > 1 ? keys[1] : string.Empty);
			return;
		}

		// Only the server sends the RPC. A connected client calling this plays nothing.
		if (Network.isServer)
		{
			go.GetComponent<NetworkView>().RPC
			(
				"RPC_OnNetAudioPlay"
				, rpcmode
				, name
				, (t == null) ? string.Empty : t.name
				, vol
				, (keys.Length > 0) ? keys[0] : string.Empty
				, (keys.Length > 1) ? keys[1] : string.Empty
			);
		}
	}

	/// <summary>
	/// Net aware playback
	/// </summary>
	/// <param name="go">Game object.</param>
	/// <param name="np">Network player.</param>
	/// <param name="t">T.</param>
	/// <param name="name">Name.</param>
	/// <param name="vol">Volume.</param>
	/// <param name="keys">Keys.</param>
	public void NetPlay(GameObject go, NetworkPlayer np, Transform t, string name, float vol, params string[] keys)
	{

		if (!(Network.isServer || Network.isClient))
		{
			//singleplayer or non-networked object...acts differently
			NetAudioPlay(go, name, (t == null) ? string.Empty : t.name, 1.0f,
			keys.Length > 0 ? keys[0] : string.Empty
			, keys.Length > 1 ? keys[1] : string.Empty);
			return;
		}

		// Same as above, but targets one player instead of an RPCMode.
		if (Network.isServer)
		{
			go.GetComponent<NetworkView>().RPC
			(
				"RPC_OnNetAudioPlay"
				, np
				, name
				, (t == null) ? string.Empty : t.name
				, vol
				, (keys.Length > 0) ? keys[0] : string.Empty
				, (keys.Length > 1) ? keys[1] : string.Empty
			);
		}
	}

	public void NetAudioPlay(GameObject go, string name, string trans, float vol, string key0, string key1)
	{
		Initialize();

		IAudioEventData data = null;
		// An unknown name is ignored silently.
		if (!DataDictionary.TryGetValue(name, out data))
			return;

		Transform t = null;

		//Find the child audio eventor
		if (trans != string.Empty)
		{
			if (go.transform.name == trans)
			{
				t = go.transform;
			}
			else
			{
				t = go.transform.Find(trans);

				if (t == null)
				{
					Debug.LogError(string.Format("OnNetAudioPlay: Transform '{0}' not found under game object {1}!", trans, go.name));
					return;
				}
			}
		}



		// Empty key strings are passed through, and group lookups send unknown keys to "Default".
		AudioEventData aed = data.GetAudioEventData(key0, key1);

		if (aed == null)
		{
			Debug.LogError(string.Format("OnNetAudioPlay: AudioEventData not found for keys: '{0}', '{1}'", key0, key1 ));
			return;
		}
		AudioManager.PlayAudioEvent(aed, t, vol);
	}
}
