/*
 * Keeps timed deliveries of vehicles and upgrade parts in profile data that is serialized with
 * Json.NET. `DeliveryManager.Update` runs outside races. It processes deliveries whose time has
 * passed, removes them, saves the profile once, and queues deliveries that arrived on their own
 * for a throttled popup. Deliveries store their times in `DateTime` ticks. Old beta binary records
 * are carried over through `ApplyOldProfile`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OBRIFEN
{
	public class DeliveryData
	{
		
		
		// List of all deliveries in progress
		[Newtonsoft.Json.JsonProperty]
		public List<DeliveryBase> deliveryList = new List<DeliveryBase>();
		
		
		
		public void Reset()
		{
			deliveryList.Clear(); 
		}
		
		
		/// <summary>
		/// Converts beta deliveries into the current form. Entries whose vehicle is missing from
		/// the bike dictionary are dropped and refunded: 30 gold per vehicle and 10 per part. For
		/// example, two unknown vehicles and one unknown part return 70. The caller must award the
		/// returned gold.
		/// </summary>
		public int ApplyOldProfile(PlayerProfile pp, OBRIFEN_Beta.DeliveryData dd)
		{
			int goldtogive = 0;
			foreach (OBRIFEN_Beta.DeliveryBase db in dd.deliveryList)
			{
				if (db.type == OBRIFEN_Beta.DeliveryBase.eType.tVehicle)
				{
					OBRIFEN_Beta.VehicleDelivery vd = db as OBRIFEN_Beta.VehicleDelivery;
					
					bool hasbike = Singleton<GameManager>.Instance.playerBikeData.bikeDictionary.ContainsKey( vd.vehicle );
					
					if (hasbike)
					{
						DeliveryBase udelivery = new DeliveryBase();
						udelivery.type = DeliveryBase.eType.tVehicle;
						udelivery.vehicle = vd.vehicle;
						udelivery.orderTime = vd.orderTime;
						udelivery.timeToDeliver = vd.timeToDeliver;
						deliveryList.Add(udelivery);
					}
					else
					{
						goldtogive += 30;
					}
				}
				else if (db.type == OBRIFEN_Beta.DeliveryBase.eType.tUpgradePart)
				{
					OBRIFEN_Beta.UpgradePartDelivery upgd = db as OBRIFEN_Beta.UpgradePartDelivery;	
					
					bool hasbike = Singleton<GameManager>.Instance.playerBikeData.bikeDictionary.ContainsKey( upgd.vehicle );
					
					if (hasbike)
					{
						DeliveryBase udelivery = new DeliveryBase();
						udelivery.type = DeliveryBase.eType.tUpgradePart;
						udelivery.vehicle = upgd.vehicle;
						udelivery.orderTime = upgd.orderTime;
						udelivery.timeToDeliver = upgd.timeToDeliver;
						udelivery.parttype = upgd.parttype;
						udelivery.level = upgd.level;
						deliveryList.Add(udelivery);
					}
					else
					{
						goldtogive += 10;
					}
				}
			}
			
			return goldtogive; 
		}
		
		
		
		
		
		

	}
	
	
	public class DeliveryBase
	{
		
		
		public enum eType
		{
			tUninitialized = 0,
			tVehicle,	// = 1
			tUpgradePart
		}		
		
		
		
		/// <summary>
		/// Chooses what `ProcessDelivery` unlocks. `tUninitialized` unlocks nothing.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public eType type;
		// Stores the time at which the delivery was ordered
		[Newtonsoft.Json.JsonProperty]
		public long orderTime;		
		/// <summary>
		/// Delivery duration in ticks, measured from `orderTime`.
		/// </summary>
		[Newtonsoft.Json.JsonProperty]
		public long timeToDeliver;
		
		[Newtonsoft.Json.JsonProperty]
		public string vehicle = string.Empty;
		
		// Vehicle part info
		[Newtonsoft.Json.JsonProperty]
		public string parttype = string.Empty;
		[Newtonsoft.Json.JsonProperty]
		public int level;
		
		
		public DeliveryBase()
		{
			type = eType.tUninitialized;
			orderTime = 0;
			timeToDeliver = 0;
		}		
		
		/// <summary>
		/// Starts the timer now and marks this entry as a vehicle delivery. `ttd` is in seconds.
		/// </summary>
		public void InitVehicleDelivery(string v, int ttd)
		{
			InitTTD( ttd );			
			type = eType.tVehicle;			
			vehicle = v;
		}
		
		public void InitVehiclePartDelivery(string v, string pt, int l, int ttd)
		{
			InitTTD( ttd );			
			type = eType.tUpgradePart;			
			vehicle = v;
			parttype = pt;
			level = l;
		}
		
		/// <summary>
		/// Converts seconds to 100 ns ticks. For example, 60 s becomes 60 × 1000 × 10000 =
		/// 600,000,000 ticks. The multiply happens after widening to long, so large second counts
		/// don't overflow int.
		/// </summary>
		private void InitTTD(int ttd)
		{
			orderTime = System.DateTime.Now.Ticks;
			
			long ticks = (long)ttd;
			ticks *= 1000; 		// convert seconds to ms
			ticks *= 10000; 	// convert ms to ticks
			timeToDeliver = ticks; 
		}
		
		
		
		
		/// <summary>
		/// Returns remaining ticks. The value is negative once the delivery is overdue.
		/// </summary>
		public long GetRemainingTime()
		{
			long currenttime = System.DateTime.Now.Ticks;
			long remaining = timeToDeliver - ( currenttime - orderTime );
			return remaining;
		}
		
		
		public bool isDelivered()
		{
			//1 tick = 100 nanoseconds
			long currenttime = System.DateTime.Now.Ticks;
			
			// An `orderTime` of 0 makes the elapsed time equal to the current tick count, so the
			// delivery counts as delivered at once. `PurchaseDelivery` relies on this.
			if (currenttime - orderTime >= this.timeToDeliver)
				return true;
			else
				return false;
		}
		
		
		private void ProcessVehicleDelivery()
		{
			Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.UnlockVehicle(this.vehicle);
			
			// The vehicle is equipped as well, but only while the menu is in the BikeDealerStart
			// state.
			if (Singleton<MenuMainScript>.Instance.menuState == MenuMainScript.MenuState.BikeDealerStart)
			{
				Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.EquipVehicle(this.vehicle);
			}
			
			// Only deliveries that finished on their timer are queued for the popup. Purchased
			// ones have `orderTime` 0.
			if (this.orderTime != 0)
				Singleton<DeliveryManager>.Instance.AddCompletedDelivery(this);
		}
		
		private void ProcessVehiclePartDelivery()
		{
			
			Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.UnlockVehicleUpgrade(this.vehicle, this.parttype, this.level);
			Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.EquipVehicleUpgrade(this.vehicle, this.parttype, this.level);
			
			
			if (this.orderTime != 0)
				Singleton<DeliveryManager>.Instance.AddCompletedDelivery(this);
			
		}		
		
		
		
		/// <summary>
		/// Always returns true, so `Update` removes the entry even when its type matched no case.
		/// </summary>
		public bool ProcessDelivery()
		{
			switch(type)
			{
				case eType.tUpgradePart: ProcessVehiclePartDelivery (); break;
				case eType.tVehicle: ProcessVehicleDelivery (); break;
			}
			
			return true;
			
		}
		
		
		
		public string GetItemName()
		{
			switch(type)
			{
				// Part deliveries show the raw part type. Vehicles show the bike's UI name, or the
				// vehicle id when the bike dictionary has no entry for it.
				case eType.tUpgradePart: return this.parttype; 
				case eType.tVehicle:
				{
					string bikename = vehicle;
					
					Entity_Bike_Basic_Info.BikeElement ret = null;
					if (Singleton<GameManager>.Instance.playerBikeData.bikeDictionary.TryGetValue(vehicle, out ret))
					{
						bikename = ret.Bike_Name_UI;
					}
					
					return bikename;
				}				
			}			
			
			return string.Empty;
		}
		
		
		
		
		
		
		
		
		
		
	}	

	
	public class DeliveryManager : Singleton<DeliveryManager>
	{
		
		
		
		// List of all active deliveries for active profile
		public DeliveryData deliveryData;
		
		// List of the deliveries completed on their own and not yet announced
		public List<DeliveryBase> completedDeliveries = new List<DeliveryBase>();
		
		
		// Cost to accelerate deliveries
		public float minutesToGemsRatio = 1f;
		
		
		
		private long lastDeliveryPopup;
		public int popupTriggerSeconds = 10; 
		
		private GameSettings.SettingsGroup settings = new GameSettings.SettingsGroup("Delivery Settings");
		static private GameSettings.Alias sDeliveryMinuteToGemRatio	= new GameSettings.Alias("Delivery Minute to Gem Ratio");
		
		public void OnPlayerProfileLoaded()
		{
			// Points at the profile's own delivery data, so list changes are saved with the
			// profile. Popups still waiting from a previous profile are dropped.
			deliveryData = Singleton<MonsterProfileManager>.Instance.activeProfile.delivery;
			
			completedDeliveries.Clear();
		}
		
		
		
		
		/// <summary>
		/// Finishes a delivery at once by zeroing its start time and running `Update`. If `Update`
		/// returns early, for example during a race, the delivery is processed on a later frame.
		/// </summary>
		public void PurchaseDelivery(DeliveryBase delivery)
		{			
			// Make it zero so it will auto-process
			delivery.orderTime = 0;
			
			
			// Process deliveries
			Update ();
		}
		
		
		public void AddCompletedDelivery(DeliveryBase delivery)
		{
			completedDeliveries.Add(delivery);
		}
		
		
		public void ApplySettings()
		{
		      // Called through `GameSettings.Check` when the settings group changes.
		      minutesToGemsRatio = settings.GetFloat(sDeliveryMinuteToGemRatio);
		}




		// Used to process deliveries
		void Update()
		{
			// When `GameSettings.Check` reports false, the whole frame is skipped, including
			// processing and popups.
			if (GameSettings.Check(settings, new GameSettings.OnSettingsChanged(ApplySettings)) == false)
				return;
			
			if (Singleton<RaceManager>.Instance.IsRaceInProgress())
				return; 
			
			// Process Deliveries
			bool deliveryprocessed = false;
			if (deliveryData != null)
			{
				// Removing at index i and stepping back keeps the next entry from being skipped.
				for(int i = 0; i < deliveryData.deliveryList.Count; i ++)
				{
					if ( deliveryData.deliveryList[i].isDelivered() == true )
					{
						if (deliveryData.deliveryList[i].ProcessDelivery() == true)
						{
							deliveryData.deliveryList.RemoveAt(i);
							i--;
							deliveryprocessed = true;
						}
					}
				}					
			}
			
			
			// Saves once per frame, after all processing, instead of once per delivery.
			if (deliveryprocessed == true)
			{
				Singleton<MonsterProfileManager>.Instance.SaveProfile( );
			}
			
			
			
			
			// Delivery Popup
			UpdateDeliveryPopup();
			
		}
		
		/// <summary>
		/// Deliveries that arrived on their own are announced together once the player is out of
		/// the race, at most once every popupTriggerSeconds.
		/// </summary>
		public void UpdateDeliveryPopup()
		{
			if (completedDeliveries.Count == 0 || Singleton<MenuMainScript>.Instance.menuState == MenuMainScript.MenuState.InGame)
				return;
			
			if (System.DateTime.Now.Ticks - lastDeliveryPopup < MonsterUtility.SecondsToTicks(popupTriggerSeconds))
				return;
			
			lastDeliveryPopup = System.DateTime.Now.Ticks;
			// Announces only the first completed delivery, plus a flag saying whether there were
			// more, then drops the rest of the queue.
			Singleton<MenuMainScript>.Instance.ActivateDeliveryScreenDeliveryComplete(completedDeliveries[0], completedDeliveries.Count > 1);
			completedDeliveries.Clear();
		}
		
		
		
		
		
		/// <summary>
		/// Returns the first vehicle delivery for this vehicle, or null. Requires `deliveryData` to
		/// be loaded.
		/// </summary>
		public DeliveryBase GetVehicleDeliveryData(string vehname)
		{
			for(int i = 0; i < deliveryData.deliveryList.Count; i ++)
			{
				if (deliveryData.deliveryList[i].type == DeliveryBase.eType.tVehicle)
				{
					DeliveryBase d = deliveryData.deliveryList[i]; 
					if (d.vehicle == vehname)
					{
						return deliveryData.deliveryList[i]; 
					}
				}
			}
			return null;
		}		

		/// <summary>
		/// Returns -1 when no delivery exists for this vehicle, otherwise the remaining ticks.
		/// </summary>
		public long GetVehicleDeliveryTime(string vehname)
		{
			DeliveryBase delivery = GetVehicleDeliveryData(vehname);
			if (delivery == null)
			{
				return -1;
			}
			else
			{
				return delivery.GetRemainingTime();
			}
		}		
		
		
		public DeliveryBase GetVehiclePartDeliveryData(string vehname, string partname, int level)
		{
			for(int i = 0; i < deliveryData.deliveryList.Count; i ++)
			{
				if (deliveryData.deliveryList[i].type == DeliveryBase.eType.tUpgradePart)
				{
					DeliveryBase d = deliveryData.deliveryList[i]; 
					// Vehicle, part type and level must all match.
					if (d.vehicle == vehname && d.parttype == partname && d.level == level)
					{
						return deliveryData.deliveryList[i]; 
					}
				}
			}
			return null;
		}		

		
		
		public long GetVehiclePartDeliveryTime(string vehname, string partname, int level)
		{
			DeliveryBase delivery = GetVehiclePartDeliveryData(vehname, partname, level);
			if (delivery == null)
			{
				return -1;
			}
			else
			{
				return delivery.GetRemainingTime();
			}
		}

		
		
		/// <summary>
		/// Without loaded data, logs an error and does not store the delivery. The `Add...Delivery`
		/// callers still return the new object in that case.
		/// </summary>
		private void AddDelivery(DeliveryBase delivery)
		{
			if (deliveryData == null)
			{
				Debug.LogError("AddDelivery Error! No delivery data loaded");
				return;
			}
			
			
			deliveryData.deliveryList.Add(delivery);
			
		}
		
		
		
		public DeliveryBase AddVehicleDelivery(string vehicle, int timetodeliver)
		{
			DeliveryBase udelivery = new DeliveryBase();
			udelivery.InitVehicleDelivery(vehicle, timetodeliver);
			AddDelivery(udelivery);
			return udelivery;
		}
		
		
		
		public DeliveryBase AddUpgradePartDelivery(string vehicle, string parttype, int level, int ttd)
		{
			DeliveryBase udelivery = new DeliveryBase();
			udelivery.InitVehiclePartDelivery(vehicle, parttype, level, ttd);
			AddDelivery(udelivery);
			return udelivery;
			
		}
		
		
	}
}
