/*
 * Holds the player's vehicles, each with a status, plus the name of the selected one, all saved as
 * JSON. A vehicle moves from purchasable through ordering and delivery to available and then
 * equipped. OrderVehicle and OrderVehicleUpgrade register deliveries with the delivery manager,
 * and the Unlock methods later mark the items available. The Equip methods demote the previous
 * choice, keeping one equipped vehicle and one equipped level per part. Lookups scan the list by
 * name and return null or a default when nothing matches, so the part and equip methods must be
 * given a vehicle that is already in the list.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace OBRIFEN {
    [System.Serializable]
    public class VehicleDatabase
    {


        #region Beta_Back_Compatibility
        /// <summary>
        /// Migrates beta vehicles that still exist in the game's bike data into new profiles and
        /// sums the values those profiles return. A vehicle that no longer exists adds 30, plus 10
        /// for each part upgrade status and 10 for each decal; one with two statuses and one decal
        /// adds 60. The selected name is kept if it is still valid. Otherwise it falls back to the
        /// first migrated vehicle, and it stays unchanged if nothing was migrated.
        /// </summary>
        public int ApplyOldProfile(PlayerProfile pp, OBRIFEN_Beta.VehicleDatabase vehDB)
        {
            int toReturn = 0;
            foreach (OBRIFEN_Beta.VehicleProfile oldVeh in vehDB.unlockedVehicles)
            {
                var vehicle = Singleton<GameManager>.Instance.playerBikeData.bikeDictionary.ContainsKey(oldVeh.vehicleName);
                if (vehicle)
                {
                    VehicleProfile newVeh = new VehicleProfile();
                    toReturn += newVeh.ApplyOldProfile(pp, oldVeh);
                    unlockedVehicles.Add(newVeh);
                }
                else
                {
                    toReturn += 30;
                    foreach (OBRIFEN_Beta.VehicleProfile.PartType oldType in oldVeh.upgradePartsList)
                    {
                        foreach (OBRIFEN_Beta.VehicleProfile.PartStatus oldStatus in oldType.upgradeStatus)
                        {
                            toReturn += 10;
                        }
                    }
                    foreach (string oldDecal in oldVeh.unlockedDecals)
                    {
                        toReturn += 10;
                    }
                }
            }
            if (!Singleton<GameManager>.Instance.playerBikeData.bikeDictionary.ContainsKey(vehDB.selectedVehicleName))
            {
                if (unlockedVehicles.Count > 0)
                {
                    selectedVehicleName = unlockedVehicles[0].vehicleName;
                }
            }
            else
            {
                selectedVehicleName = vehDB.selectedVehicleName;
            }
            return toReturn;
        }
        #endregion

        [JsonProperty]
        public string selectedVehicleName = string.Empty;

        [JsonProperty]
        public List<VehicleProfile> unlockedVehicles = new List<VehicleProfile>();

        /// <summary>
        /// Only the selection is cleared; unlockedVehicles keeps its entries.
        /// </summary>
        public void Reset()
        {
            selectedVehicleName = string.Empty;
        }

        #region PUBLIC_METHODS

        /// <summary>
        /// Returns the first vehicle in list order whose status is exactly eAvailable, so the
        /// equipped vehicle is never returned.
        /// </summary>
        public VehicleProfile GetAnyAvailable()
        {
            for (int i = 0; i < unlockedVehicles.Count; ++i)
            {
                if (unlockedVehicles[i].status == VehicleProfile.eStatus.eAvailable)
                {
                    return unlockedVehicles[i];
                }
            }
            return null;
        }

        public VehicleProfile GetVehicleProfile(string s)
        {
            for (int i = 0; i < unlockedVehicles.Count; ++i)
            {
                if (unlockedVehicles[i].vehicleName == s)
                {
                    return unlockedVehicles[i];
                }
            }
            return null;
        }

        public VehicleProfile GetActiveVehicleProfile()
        {
            return GetVehicleProfile(selectedVehicleName);
        }

        /// <summary>
        /// Relies on enum order: any status declared after ePurchasable counts as unlocked. A name
        /// with no entry is not unlocked.
        /// </summary>
        public bool IsVehicleUnlocked(string v)
        {
            for (int i = 0; i < unlockedVehicles.Count; ++i)
            {
                if (unlockedVehicles[i].vehicleName == v && unlockedVehicles[i].status > VehicleProfile.eStatus.ePurchasable)
                {
                    return true;
                }
            }

            return false;
        }

        public VehicleProfile.eStatus GetVehicleStatus(string v)
        {
            for (int i = 0; i < unlockedVehicles.Count; ++i)
            {
                if (unlockedVehicles[i].vehicleName == v)
                {
                    return unlockedVehicles[i].status;
                }
            }

            // A name with no entry reports ePurchasable, which lets OrderVehicle accept vehicles
            // the profile has never seen.
            return VehicleProfile.eStatus.ePurchasable;
        }

        private VehicleProfile AddNewVehicleProfile(string v)
        {
            var veh = new VehicleProfile();
            veh.vehicleName = v;
            veh.status = VehicleProfile.eStatus.ePurchasable;
            unlockedVehicles.Add(veh);
            return veh;
        }

        public void OrderVehicle(string v, float timetodeliver)
        {
            var eStatus = GetVehicleStatus(v);

            // Any status other than ePurchasable stops here, so a vehicle already on order is not
            // ordered a second time.
            if (eStatus != VehicleProfile.eStatus.ePurchasable) {
                return;
			}
            var s = GetVehicleProfile(v);
            if (s == null)
            {
                s = AddNewVehicleProfile(v);
            }
            // The delivery time is truncated to an int, so 2.9 becomes 2. The profile then copies
            // the order time from the delivery entry.
            var dve = Singleton<DeliveryManager>.Instance.AddVehicleDelivery(v, (int)timetodeliver);
            s.orderTime = dve.orderTime;
            s.status = VehicleProfile.eStatus.eDelivery;
		}

        public void UnlockVehicle(string v)
        {
            // A vehicle on order counts as unlocked but still has to arrive.
            if (IsVehicleUnlocked(v) && GetVehicleStatus(v) != VehicleProfile.eStatus.eDelivery)
            {
                return;
            }
            var profileVehicle = GetVehicleProfile(v);
            if (profileVehicle == null)
            {
                profileVehicle = AddNewVehicleProfile(v);
            }
            profileVehicle.status = VehicleProfile.eStatus.eAvailable;
            //set default paint for the vehicle
            profileVehicle.colorName = Singleton<GameManager>.Instance.playerBikeData.GetBikeByName(v).Color_Name;
            profileVehicle.colorRed = GameManager.GetColor(profileVehicle.colorName);

            // Counts every list entry, including vehicles that are still purchasable or on
            // delivery.
            if (unlockedVehicles.Count >= 18 )
            {
                Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_Fanatical");
            }

            int unlockedT1Count = 0, unlockedT2Count = 0, unlockedT3Count = 0;
            for (int i = 0; i < unlockedVehicles.Count; ++i)
            {
                VehicleProfile item = unlockedVehicles[i];
                var bike = Singleton<GameManager>.Instance.playerBikeData.GetBikeByName(item.vehicleName);
                // If Tier holds a fraction it is rounded up, so 1.5 counts as tier 2.
                int bikeTier = Mathf.CeilToInt((float)bike.Tier);
                if (bikeTier == 1)
                {
                    unlockedT1Count++;
                }
                else if (bikeTier == 2)
                {
                    unlockedT2Count++;
                }
                else if (bikeTier == 3)
                {
                    unlockedT3Count++;
                }
                // The check runs inside the loop, so once all three tiers have appeared the
                // achievement is requested again for each later entry.
                if (unlockedT1Count > 0 && unlockedT2Count > 0 && unlockedT3Count > 0)
                {
                    Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_Aficionado");
                }
            }
        }

        public void EquipVehicle(string v)
        {
            if (!IsVehicleUnlocked(v))
                return;

            // An empty name means nothing was equipped. Otherwise the previous vehicle drops back
            // to eAvailable before the new one is equipped, which also works when v is already
            // selected.
            if (selectedVehicleName.Length > 0)
            {
                var lastveh = GetVehicleProfile(selectedVehicleName);
                lastveh.status = VehicleProfile.eStatus.eAvailable;
            }
            var newEquipped = GetVehicleProfile(v);
            newEquipped.status = VehicleProfile.eStatus.eEquipped;
            selectedVehicleName = v;

            var Minfo = new System.Collections.Generic.Dictionary<string, string>();
            Minfo["Bike"] = selectedVehicleName;
            MainAnalytics.Log("SelectBike", Minfo, false);
        }

        /// <summary>
        /// Delegates to the selected vehicle's profile, so a selected vehicle with an entry is
        /// required.
        /// </summary>
        public bool UseActiveVehicleInRace()
        {
            var veh = GetActiveVehicleProfile();
            return veh.UseTuneUp();
        }

        public int GetVehicleCurrentUpgradeLevel(string v, string parttype)
        {
            var eqIdx = GetVehiclePartType(v, parttype);
            // eqIdx is the equipped level index; EquipVehicleUpgrade treats -1 and below as
            // nothing equipped.
            return eqIdx.eqIdx;
        }

        public VehicleProfile.PartStatus GetVehiclePartStatus(string v, string parttype, int level)
        {
            var p = GetVehiclePartType(v, parttype);
            CheckUpgradeStatusList(p, level);
            return p.upgradeStatus[level];
        }

        private VehicleProfile.PartType GetVehiclePartType(string v, string parttype)
        {
            var vp = GetVehicleProfile(v);
            return vp.GetPartType(parttype);
        }

        /// <summary>
        /// Pads the status list so that levelidx is a valid index: with 2 entries and levelidx 4
        /// the gap is 4 - 1 = 3, giving 5 entries. A list that is already long enough is left
        /// unchanged.
        /// </summary>
        private void CheckUpgradeStatusList(VehicleProfile.PartType pt, int levelidx)
        {
            if (pt.upgradeStatus.Count <= levelidx)
            {
                int gap = levelidx - (pt.upgradeStatus.Count - 1);
                for (int i = 0; i < gap; ++i)
                {
                    pt.upgradeStatus.Add(new VehicleProfile.PartStatus());
                }
            }
        }

        public void OrderVehicleUpgrade(string v, string parttype, int levelidx, float timetoorder)
        {
            var pt = GetVehiclePartType(v, parttype);
            CheckUpgradeStatusList(pt, levelidx);
            // The part is marked as on delivery before the delivery is registered, and the order
            // time is truncated to an int.
            pt.upgradeStatus[levelidx].status = VehicleProfile.eStatus.eDelivery;
            Singleton<DeliveryManager>.Instance.AddUpgradePartDelivery(v, parttype, levelidx, (int)timetoorder);
        }

        public void UnlockVehicleUpgrade(string v, string parttype, int levelidx)
        {
            var upgp = GetVehiclePartType(v, parttype);
            CheckUpgradeStatusList(upgp, levelidx);
            upgp.upgradeStatus[levelidx].status = VehicleProfile.eStatus.eAvailable;
        }

        public void EquipVehicleUpgrade(string v, string parttype, int levelidx)
        {
            var upgp = GetVehiclePartType(v, parttype);
            // Only a level whose status is exactly eAvailable can be equipped; any other level
            // leaves the part unchanged.
            if (upgp.upgradeStatus[levelidx].status == VehicleProfile.eStatus.eAvailable)
            {
                if (upgp.eqIdx > -1)
                {
                    upgp.upgradeStatus[upgp.eqIdx].status = VehicleProfile.eStatus.eAvailable;
                }
                upgp.upgradeStatus[levelidx].status = VehicleProfile.eStatus.eEquipped;
                upgp.eqIdx = levelidx;
            }

            // Fully upgraded means every part's equipped index equals the configured upgrade
            // count. This check runs even when nothing was equipped above.
            bool fullyupgraded = true;
            var vehicleProfile = GetVehicleProfile(v);
            for (int i = 0; i < vehicleProfile.upgParts.Count; ++i)
            {
                var typ = vehicleProfile.upgParts[i];
                if (typ.eqIdx != Singleton<GameManager>.Instance.playerBikeData.playerBikeSettings.upgradeCount)
                {
                    fullyupgraded = false;
                    break;
                }
            }
            if (fullyupgraded && upgp.upgradeStatus.Count > 0)
            {
                Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_PowerHungry");
            }
        }

        #endregion
    }
}
