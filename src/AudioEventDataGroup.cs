using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
/// <summary>
/// Data holder for Groups of audio data. 
/// When requesting data that doesn't exist in a group, "Default" is always a valid option
/// When requesting data that doesn't exist in a group, the group entry is simply ignored.
/// </summary>
public class AudioEventDataGroup : IAudioEventData
{
	[Serializable]
	public class DataPair
	{
		public string Name;
		public AudioEventData Data;
	}

	public DataPair[] DataArray;
	Dictionary<string, AudioEventData> DataDictionary = new Dictionary<string, AudioEventData>();

	void Update()
	{
		// The dictionary is built lazily on first lookup. A non-empty dictionary means it is
		// already built, so an empty DataArray is rescanned on every call.
		if (DataDictionary.Count > 0)
			return;

		// Initialize our data dictionary
		for (int i = 0; i < DataArray.Length; i++)
		{
			// Dictionary.Add throws on a duplicate or null Name, so each Name in DataArray must be
			// unique and set.
			DataDictionary.Add(DataArray[i].Name, DataArray[i].Data);
		}
	}

	/// <summary>
	/// Gets the audio event data.
	/// </summary>
	/// <returns>Audio event Data</returns>
	/// <param name="keys">Only uses keys[0]</param>
	public override AudioEventData GetAudioEventData(params string[] keys)
	{
		Update();

		AudioEventData data = null;
		if (keys.Length > 0)
			DataDictionary.TryGetValue(keys[0], out data);

		// Falls back to "Default" when keys is empty or keys[0] has no entry. Returns null if
		// "Default" is absent too.
		if (!data)
			DataDictionary.TryGetValue("Default", out data);

		return data;
	}
}
