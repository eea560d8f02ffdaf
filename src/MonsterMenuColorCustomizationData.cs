/*
 * On Start, loads the colour table from the local cache and indexes every colour element by name
 * across all sheets. It then registers itself with the GameManager if none is registered yet.
 */
using UnityEngine;
using System.Collections.Generic;
using OBRIFEN;

public class MonsterMenuColorCustomizationData : MonoBehaviour{
	//Variables for Colors
	public MonsterColorCustomizationImporter colorData;
	public Dictionary <string, MonsterColorCustomizationImporter.ColorElement> colorDictionary = new Dictionary<string, MonsterColorCustomizationImporter.ColorElement>();
	[HideInInspector]
	public int styleBonus, goldPrice, gemsPrice; //keep track of stuff for the right colors

	// Use this for initialization
	void Start () {
		colorData = OBRIFEN.BaseGameData.TryLoadLocalCache(colorData);
		if (colorData != null){
			colorDictionary.Clear();
			for (int i = 0; i < colorData.sheets.Count; i++){
				for (int o = 0; o < colorData.sheets[i].list.Count; o++){
					MonsterColorCustomizationImporter.ColorElement color = colorData.sheets[i].list[o];
					// Indexer assignment lets a later entry with the same name replace an earlier
					// one instead of throwing.
					colorDictionary[color.Name] = color;
				
					// The style bonus and prices come from the first row of each sheet, so with
					// several sheets the last sheet's first row wins.
					if (o == 0) {
						styleBonus = color.Style_bonus;
						goldPrice = color.Gold_cost;
						gemsPrice = color.Gems_cost;
					}
				}
			}
			
			if (Singleton<GameManager>.Instance.colorData == null) Singleton<GameManager>.Instance.colorData = this;
		}
	}

	// Update is called once per frame
	void Update () {
	
	}
}
