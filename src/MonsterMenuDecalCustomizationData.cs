/*
 * On Start, loads the decal table from the local cache, indexes each decal element by Decal_name
 * across all sheets, and registers itself with the GameManager if none is registered yet.
 */
using UnityEngine;
using OBRIFEN;
using System.Collections.Generic;

public class MonsterMenuDecalCustomizationData : MonoBehaviour
{
	//Variables for Decals
	public MonsterDecalCustomizationImporter decalData;
	public Dictionary<string, MonsterDecalCustomizationImporter.DecalElement> decalDictionary = new Dictionary<string, MonsterDecalCustomizationImporter.DecalElement>();

	// Use this for initialization
	void Start () {
		decalData = OBRIFEN.BaseGameData.TryLoadLocalCache(decalData);
		if (decalData != null){
			decalDictionary.Clear();
			for (int i = 0; i < decalData.sheets.Count; i++){
				for (int o = 0; o < decalData.sheets[i].list.Count; o++){
					MonsterDecalCustomizationImporter.DecalElement decal = decalData.sheets[i].list[o];
					// Add throws on a repeated Decal_name, so decal names must be unique across
					// all sheets.
					decalDictionary.Add(decal.Decal_name, decal);						
				}
			}

			if (Singleton<GameManager>.Instance.decalData == null) Singleton<GameManager>.Instance.decalData = this;
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
