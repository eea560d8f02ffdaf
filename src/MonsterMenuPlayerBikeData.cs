/*
 * Holds the bike tables loaded on Start: basic info by prefab name, upgrade matrix entries by the
 * same name, and bikes grouped by tiers 1 to 4. GetVehicleBaseStats and GetVehicleStatsFromProfile
 * build a stat Level from the base values. The profile version also adds the entry at each
 * upgraded part's equipped index. GetListOfPurchasableBikes filters the bikes by tier and by the
 * active profile's status. The object registers itself with the GameManager if none is registered.
 */
using UnityEngine;
using System.Collections.Generic;
using OBRIFEN;

public class MonsterMenuPlayerBikeData : MonoBehaviour {
	public Entity_Bike_Basic_Info playerBikeData;
	public Dictionary <string, Entity_Bike_Basic_Info.BikeElement> bikeDictionary = new Dictionary<string, Entity_Bike_Basic_Info.BikeElement>();	
	public CalculatedBikeUpgradeMatrix playerBikeUpgradeData;
	public Dictionary <string, CalculatedBikeUpgradeMatrix.Bike> bikeUpgradeDictionary = new Dictionary<string, CalculatedBikeUpgradeMatrix.Bike>();
	public GenerateBikeSettings playerBikeSettings;

	//split bikes by tier in a dictionary for selecting a tier based on selected engine
	public class ListOfBikes{
		public List<Entity_Bike_Basic_Info.BikeElement> list = new List<Entity_Bike_Basic_Info.BikeElement>();
	}
	/// <summary>
	/// Start creates keys 1 to 4 only, so a bike with any other tier throws KeyNotFoundException
	/// when it is grouped.
	/// </summary>
	public Dictionary <int, ListOfBikes> bikeTierDictionary = new Dictionary< int, ListOfBikes>();

	public Entity_Bike_Basic_Info.BikeElement GetBikeByName(string v){
		// An unknown name returns null instead of throwing.
		if(bikeDictionary.ContainsKey(v)){
			return bikeDictionary[v];
		}
		return null;
	}

	public List<Entity_Bike_Basic_Info.BikeElement> GetListOfPurchasableBikes(int tier){
		List<Entity_Bike_Basic_Info.BikeElement> purchasableList = new List<Entity_Bike_Basic_Info.BikeElement>();
		foreach(KeyValuePair<string, Entity_Bike_Basic_Info.BikeElement> bike in bikeDictionary){
			// A bike is listed only if the table marks it purchasable, its tier matches, and the
			// active profile reports it as ePurchasable. The list order follows dictionary
			// enumeration.
			if(bike.Value.isPurchasable() && ((int)bike.Value.Tier == tier) && Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetVehicleStatus(bike.Key) == VehicleProfile.eStatus.ePurchasable)
				purchasableList.Add(bike.Value);
		}
		return purchasableList;
	}

	// Use this for initialization
	void Start () {
		bikeDictionary.Clear();
		// The bike table and the upgrade table must both load, because the loops below dereference
		// them without a null check.
		playerBikeData = OBRIFEN.BaseGameData.TryLoadLocalCache(playerBikeData);
		playerBikeUpgradeData = OBRIFEN.BaseGameData.TryLoadLocalCache(playerBikeUpgradeData);
		playerBikeSettings = OBRIFEN.BaseGameData.TryLoadLocalCache(playerBikeSettings);
		for (int t = 1; t < 5; t++) {
			bikeTierDictionary.Add(t, new ListOfBikes());	
		}

		for (int i = 0; i < playerBikeData.sheets.Count; i++){
			Entity_Bike_Basic_Info.BikeSheet bikeSheet = playerBikeData.sheets[i];			
			for (int o = 0; o < bikeSheet.list.Count; o++){
				Entity_Bike_Basic_Info.BikeElement bikeData = bikeSheet.list[o];
				// Add throws on a repeated Prefab_Name across sheets.
				bikeDictionary.Add(bikeData.Prefab_Name, bikeData);

				// The upgrade list is scanned once per bike, and a second upgrade entry with the
				// same name would throw on Add.
				for(int r =0; r < playerBikeUpgradeData.bikeList.Count; r++){
					CalculatedBikeUpgradeMatrix.Bike bikeUpgradeData = playerBikeUpgradeData.bikeList[r];
					if(bikeUpgradeData.name == bikeData.Prefab_Name){
						bikeUpgradeDictionary.Add(bikeData.Prefab_Name, bikeUpgradeData);
					}
				}

				ListOfBikes bikeTierList = bikeTierDictionary[(int)bikeData.Tier];
				bikeTierList.list.Add(bikeData);
			}
		}

		if (Singleton<GameManager>.Instance.playerBikeData == null) Singleton<GameManager>.Instance.playerBikeData = this;
	}

	public CalculatedBikeUpgradeMatrix.Level GetVehicleBaseStats(string vehicle){
		CalculatedBikeUpgradeMatrix.Level bikeStats = new CalculatedBikeUpgradeMatrix.Level();
		
		// The indexer throws KeyNotFoundException for an unknown vehicle, unlike GetBikeByName,
		// which returns null.
		Entity_Bike_Basic_Info.BikeElement bikeData = bikeDictionary[vehicle];
		
		//get the basic stuff
		bikeStats.tier = (float)bikeData.Tier;
		bikeStats.rating = (float)bikeData.Start_Rating;
		bikeStats.speed = (float)bikeData.Base_Speed;
		bikeStats.acceleration = (float)bikeData.Base_Acc;
		bikeStats.boostChargeRate = (float)bikeData.Base_Boost;
		bikeStats.power = (float)bikeData.Base_Power;
		bikeStats.weight = (float)bikeData.Base_Weight;
		bikeStats.control = (float)bikeData.Base_Control;
		bikeStats.grip = (float)bikeData.Base_Grip;
		
		return bikeStats;
	}

	public CalculatedBikeUpgradeMatrix.Level GetVehicleStatsFromProfile(VehicleProfile vp){
		CalculatedBikeUpgradeMatrix.Level bikeStats = new CalculatedBikeUpgradeMatrix.Level();
		// A tier of -1 marks a failed lookup. It is returned when the profile is null, the vehicle
		// name is unknown, or no upgrade entry exists, and the other stats stay at their defaults.
		bikeStats.tier = -1;
		
		if (vp != null && bikeDictionary.ContainsKey(vp.vehicleName)){
			Entity_Bike_Basic_Info.BikeElement bikeData = bikeDictionary[vp.vehicleName];
			
			if (bikeUpgradeDictionary.ContainsKey(vp.vehicleName)){
				CalculatedBikeUpgradeMatrix.Bike playerBikeStats = bikeUpgradeDictionary[vp.vehicleName];
				
				//get the basic stuff
				bikeStats.tier = (float)bikeData.Tier;
				bikeStats.rating = (float)bikeData.Start_Rating;
				bikeStats.speed = (float)bikeData.Base_Speed;
				bikeStats.acceleration = (float)bikeData.Base_Acc;
				bikeStats.boostChargeRate = (float)bikeData.Base_Boost;
				bikeStats.power = (float)bikeData.Base_Power;
				bikeStats.weight = (float)bikeData.Base_Weight;
				bikeStats.control = (float)bikeData.Base_Control;
				bikeStats.grip = (float)bikeData.Base_Grip;
				
				//now modify them by the current part levels
				for(int i=0; i < vp.upgParts.Count; i++){
					VehicleProfile.PartType partType = vp.upgParts[i];
					for (int j = 0; j < playerBikeStats.partTypes.Count; j++){
						if (playerBikeStats.partTypes[j].name == partType.name){
							bikeStats.Add (playerBikeStats.partTypes[j].partList[partType.eqIdx]);
						}
					}
				}
			}
		}
		
		return bikeStats;
	}

	// Update is called once per frame
	void Update () {
	
	}
}
