/*
 * Keeps a cached list of layer names, read from a config file on desktop or fixed to five defaults
 * on mobile, and loads a level as one base scene plus one additive scene per extra layer. The
 * aLayer getter fills the cache once through LoadLayersFormStorage, and the setter replaces it and
 * saves it. Load is a coroutine that starts every scene load, publishes averaged progress each
 * frame, and then activates matching root objects.
 */
using System.Collections.Generic;
using System;
using System.Collections;

public class LevelLayer : UnityEngine.MonoBehaviour
{
	private static List<string> _aLayer = null;
	public static string layerConfigFileName = "Assets\\ProjectProjectLayerList.cfg";

	public static List<string> aLayer
	{
		get
		{
			return LoadLayersFormStorage ();
		}
		set
		{
			_aLayer = value;
			SaveLayersToStorage (value);
		}
	}

	/// <summary>
	/// Matching is by substring, checked in list order, so with layers main and plx the name
	/// "plx_main" returns 0. It returns -1 when nothing matches.
	/// </summary>
	public static int FindLayerIndex(string name)
	{
		for(int i=0;i<aLayer.Count;i++)
		{
			if( name.Contains(aLayer[i]) )
				return i;
		}

		return -1;
	}

	private static bool isMobile ()
	{
		switch (UnityEngine.Application.platform) {
		case UnityEngine.RuntimePlatform.Android:
		case UnityEngine.RuntimePlatform.IPhonePlayer:
		case UnityEngine.RuntimePlatform.WP8Player:
			return true;
		default:
			return false;
		}
	}

	public static void SaveLayersToStorage (List<string> v)
	{
		if (isMobile ()) {
			return;
		}

		Configuration configuration = new Configuration();
		String layerString = String.Empty;

		// Each name gets a trailing space, so main and plx are stored as "main plx ".
		foreach (string layerName in v) {
			layerString += layerName + " ";
		}
		configuration.SetValue ("layers", layerString);
		configuration.SavetoTextFile (layerConfigFileName);
		String fp = System.IO.Path.GetFullPath(layerConfigFileName);
		UnityEngine.Debug.Log(fp);
	}

	public static List<string> LoadLayersFormStorage ()
	{
		if (_aLayer != null)
			return _aLayer;

		_aLayer = new List<string>();
		if (isMobile ()) {
			_aLayer.Add ("main");
			_aLayer.Add ("plx");
			_aLayer.Add ("gfx");
			_aLayer.Add ("temp");
			_aLayer.Add ("misc");
			return _aLayer;
		}

		String layers = String.Empty;
		Configuration configuration = new Configuration ();
		configuration.LoadFromTextFile (layerConfigFileName);
		configuration.GetValue ("layers", ref layers);

		// A stored value of two characters or fewer counts as empty. The empty pieces that Split
		// leaves from the trailing space are dropped by the length check.
		if( layers.Length > 02 )
		{
			string[] layersStrings = layers.Split(new char[]{' '});
			foreach(string layerString in layersStrings ) {
				if( layerString.Length > 0 ) {
					_aLayer.Add(layerString);
				}
			}
		}

		if (_aLayer.Count <= 0) { //Failed load, create new file;
			_aLayer.Add ("main");
			_aLayer.Add ("plx");
			_aLayer.Add ("gfx");
			_aLayer.Add ("temp");
			_aLayer.Add ("misc");
			SaveLayersToStorage (_aLayer);
		}

		return _aLayer;
	}

	public static bool loading
	{
		get;
		private set;
	}

	public static float loadingProgress
	{
		get;
		private set;
	}

	public static IEnumerator Load(string name)
	{
		LevelLayer.loading = true;
		LevelLayer.loadingProgress = 0f;
		List<UnityEngine.AsyncOperation> aAsync;
		aAsync = new List<UnityEngine.AsyncOperation>(LevelLayer.aLayer.Count);
		for(int i=0;i<LevelLayer.aLayer.Count;i++)
		{
			// Layer 0 is the base level itself and loads non-additively, which replaces the open
			// scene. Each other layer i loads the scene "name_layer", for example "town_plx" for i
			// 1.
			string nameLayer = (i==0) ? name : name + "_" + LevelLayer.aLayer[i];
			Utility.Log(string.Format("Loading level layer '{0}'...",nameLayer));

			UnityEngine.Network.SetLevelPrefix(1+i);
			UnityEngine.AsyncOperation async = (i==0) ? UnityEngine.Application.LoadLevelAsync(nameLayer) : UnityEngine.Application.LoadLevelAdditiveAsync(nameLayer);
			if( async == null )
			{
				Utility.Log(string.Format("Loading level layer '{0}' Failed!",nameLayer));
			}
			else
			{
				aAsync.Add(async);
			}
		}
		// Progress is the mean of the started operations, scaled to 0..100, so loads at 0.5 and
		// 0.9 give 70. Layers whose load returned null are left out.
		while(true)
		{
			bool allDone = true;
			LevelLayer.loadingProgress = 0f;
			for(int i=0;i<aAsync.Count;i++)
			{
				UnityEngine.AsyncOperation async = aAsync[i];
				if(!async.isDone)
				{
					allDone = false;
				}
				LevelLayer.loadingProgress += async.progress;
			}
			LevelLayer.loadingProgress = (LevelLayer.loadingProgress/(float)aAsync.Count) *100;
			if( allDone )
				break;
			yield return null;
		}
		Utility.Log("Activating!");
		// Inactive objects are included, and each root whose lowercased name contains a layer name
		// is switched on.
		foreach(UnityEngine.GameObject go in UnityEngine.Resources.FindObjectsOfTypeAll(typeof(UnityEngine.GameObject)) as UnityEngine.GameObject[] )
		{
			if(go && go.transform.parent==null && LevelLayer.FindLayerIndex(go.name.ToLower()) != -1 )
			{
				go.SetActive(true);
			}
		}
		Utility.Log("Loading Done!");
		LevelLayer.loading = false;
		yield break;
	}
}
