using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Marks a menu camera spot by ID; all markers found in the given scenes are indexed in one static
/// lookup.
/// </summary>
public class MonsterMenuCameraPosition : MonoBehaviour {
	public MonsterMenuCamera.Positions ID;
	public string renderSettings = "Default";
	public float cameraZ = -10;


	private static Dictionary<MonsterMenuCamera.Positions,MonsterMenuCameraPosition> dict = new Dictionary<MonsterMenuCamera.Positions,MonsterMenuCameraPosition>();

	/// <summary>
	/// Rebuilds the lookup from scratch, including inactive children; markers with ID None are
	/// skipped and for duplicate IDs only the first one found is kept.
	/// </summary>
	public static void InitializeAll(List<GameObject> scenes) {
		dict.Clear();
		foreach(GameObject scene in scenes) {
			MonsterMenuCameraPosition[] positions = scene.GetComponentsInChildren<MonsterMenuCameraPosition>( true );
			foreach(MonsterMenuCameraPosition p in positions){
				if(p.ID != MonsterMenuCamera.Positions.None && !dict.ContainsKey(p.ID)){
					dict.Add(p.ID,p);
				}
			}
		}
	}
	
	/// <summary>
	/// Returns null for an ID that no scanned scene provided.
	/// </summary>
	public static MonsterMenuCameraPosition Get(MonsterMenuCamera.Positions position){
		if(dict.ContainsKey(position) ){
			return dict[position];
		}
		return null;
	}
}
