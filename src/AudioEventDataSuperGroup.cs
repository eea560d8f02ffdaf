using UnityEngine;
using System.Collections.Generic;
using System;

[Serializable]
/// <summary>
/// Data holder for Supergroups of audio data groups. 
/// When requesting data that doesn't exist in a supergroup, "Default" is always a valid option.
/// When requesting data that doesn't exist in a supergroup, the supergroup entry is simply ignored.
/// </summary>
public class AudioEventDataSuperGroup : IAudioEventData
{
	[Serializable]
	public class DataPair
	{
		public string Name;
		public AudioEventDataGroup Data;
	}

	public DataPair[] DataArray;
	Dictionary<string, AudioEventDataGroup> DataDictionary = new Dictionary<string, AudioEventDataGroup>();

	void Update()
	{
		// Built lazily on first lookup. An empty DataArray leaves the dictionary empty, so it is
		// rescanned on every call.
		if (DataDictionary.Count > 0)
			return;

		// Initialize our data dictionary
		for (int i = 0; i < DataArray.Length; i++)
		{
			// Duplicate or null Names throw here, so group names must be unique.
			DataDictionary.Add(DataArray[i].Name, DataArray[i].Data);
		}
	}

	/// <summary>
	/// Gets the audio event data.
	/// </summary>
	/// <returns>Audio event Data</returns>
	/// <param name="keys">Uses keys[0], defaulting to default and key[1] defaulting to default</param>
	public override AudioEventData GetAudioEventData(params string[] keys)
	{
		Update();

		AudioEventDataGroup group = null;
		if (keys.Length > 0)
			DataDictionary.TryGetValue(keys[0], out group);

		// An empty keys array or an unknown keys[0] selects the "Default" group.
		if (!group)
			DataDictionary.TryGetValue("Default", out group);


		// keys[1] picks the entry inside the chosen group, with "Default" when absent. A "Default"
		// group must exist whenever keys[0] can miss.
		return group.GetAudioEventData((keys.Length > 1) ? keys[1] : "Default");
	}
}
