/*
 * On Start, loads the costume table, indexes each costume by Costume_Name across all sheets, and
 * registers itself with the GameManager if none is registered. GetListOfPurchasableCostumes
 * returns the costumes the table marks purchasable that the active driver profile has not
 * unlocked.
 */
using UnityEngine;
using System.Collections.Generic;
using OBRIFEN;

public class MonsterMenuPlayerCostumeData : MonoBehaviour
{
	public MonsterPlayerCostumeListImporter costumeData;
	public Dictionary <string, MonsterPlayerCostumeListImporter.CostumeElement> costumeDictionary = new Dictionary<string, MonsterPlayerCostumeListImporter.CostumeElement>();
	// Use this for initialization
	void Start () {
		costumeData = OBRIFEN.BaseGameData.TryLoadLocalCache(costumeData);
		if (costumeData != null){
			costumeDictionary.Clear();
			for (int i = 0; i < costumeData.sheets.Count; i++){
				for (int o = 0; o < costumeData.sheets[i].list.Count; o++){
					MonsterPlayerCostumeListImporter.CostumeElement costume = costumeData.sheets[i].list[o];
					// Add throws on a repeated Costume_Name, so names must be unique across all
					// sheets.
					costumeDictionary.Add(costume.Costume_Name, costume);
				}
			}
			if (Singleton<GameManager>.Instance.costumeData == null) Singleton<GameManager>.Instance.costumeData = this;
		}		
	}	

	public List<MonsterPlayerCostumeListImporter.CostumeElement> GetListOfPurchasableCostumes(){
		List<MonsterPlayerCostumeListImporter.CostumeElement> purchasableList = new List<MonsterPlayerCostumeListImporter.CostumeElement>();
		foreach(KeyValuePair<string, MonsterPlayerCostumeListImporter.CostumeElement> costume in costumeDictionary){
			// A new list is built on each call, and its order follows dictionary enumeration.
			if(costume.Value.isPurchasable() && !Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile.isCostumeUnlocked(costume.Key))
				purchasableList.Add(costume.Value);
		}
		return purchasableList;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
