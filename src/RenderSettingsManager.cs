/*
 * Applies named fog, ambient and skybox sets to Unity's global `RenderSettings`. On enable and on
 * each level load, the scene's current settings are captured as the "Default" set. Disabling the
 * component or calling `Reset` restores that set.
 */
using UnityEngine;
using System.Collections.Generic;

public class RenderSettingsManager : Singleton<RenderSettingsManager>
{
	[System.Serializable]
	public class RenderSettingsSet
	{
		public string	name = "Default";
		public bool		fog;			
		public Color	fogColor = Color.black;
		public FogMode	fogMode = FogMode.Linear;
		[Range (0.0f, 1.0f)]
		public float	fogDensity = 0.5f;
		public float	linearFogStart = 5;
		public float	linearFogEnd = 1800;
		public Color	ambientLight = Color.white;
		public Material	skyboxMaterial;
	}

	public string						currentSet = string.Empty;
	public List<RenderSettingsSet>		sets = new List<RenderSettingsSet>();



	[ExecuteInEditMode]
	public void Apply(string setName)
	{
		// Returns the first set with this name. An unknown name changes nothing, not even
		// `currentSet`.
		RenderSettingsSet set = sets.Find((iSet)=>{return iSet.name == setName;});

		if (set == null)
		{
			return;
		}

		currentSet = setName;

		// While disabled, only the name is recorded. `OnEnable` applies it later.
		if (!this.enabled)
		{
			return;
		}

		RenderSettings.fog = set.fog;
		RenderSettings.fogColor = set.fogColor;
		RenderSettings.fogMode = set.fogMode;
		RenderSettings.fogDensity = set.fogDensity;
		RenderSettings.fogStartDistance = set.linearFogStart;
		RenderSettings.fogEndDistance = set.linearFogEnd;
		RenderSettings.ambientLight = set.ambientLight;
		RenderSettings.skybox = set.skyboxMaterial;
	}


	public static void ApplySet(string setName)
	{
		if (Instance)
		{
			Instance.Apply(setName);
		}
	}


	void OnLevelWasLoaded(int level)
	{
		SaveDefaultSettings();
	}

	void SaveDefaultSettings()
	{
		// Replaces any earlier snapshot so that only one "Default" set is kept.
		RenderSettingsSet set = sets.Find((iSet)=>{return iSet.name == "Default";});
		if (set != null)
		{
			sets.Remove(set);
		}

		set = new RenderSettingsSet();
		set.name = "Default";		

		// Save default settings
		set = new RenderSettingsSet();
		set.fog = RenderSettings.fog;
		set.fogColor = RenderSettings.fogColor;
		set.fogMode = RenderSettings.fogMode;
		set.fogDensity = RenderSettings.fogDensity;
		set.linearFogStart = RenderSettings.fogStartDistance;
		set.linearFogEnd = RenderSettings.fogEndDistance;
		set.ambientLight = RenderSettings.ambientLight;
		set.skyboxMaterial = RenderSettings.skybox;
		sets.Add(set);
	}

	void OnEnable()
	{
		// The snapshot is taken before applying, so "Default" holds the scene's own settings and
		// not the set about to be applied.
		SaveDefaultSettings();	
		Apply(currentSet);
	}

	void OnDisable()
	{
		Apply("Default");
	}

	void OnValidate()
	{
		if (this.enabled)
		{
			// Reapplies after inspector edits so changes show at once.
			Apply (currentSet);
		}
	}

	public static void Reset()
	{
		ApplySet("Default");
	}	

}
