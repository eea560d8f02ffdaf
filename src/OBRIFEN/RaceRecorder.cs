/*
 * Records one player's race as a JSON object for later ghost playback, and runs a sales system
 * that discounts a bike or costume after a number of races. RaceRecorder needs its calls in order:
 * RecordMonsterStart creates the record and its event array, RecordMonsterEvent appends events,
 * RecordMonsterFinish attaches the events and finish time, and SaveToDisc writes the result. On
 * the sales side, SalesAndPromotionsManager counts races down in OnRaceFinished, and FindBestOffer
 * picks an item type and then an item. SalesAndPromotionsData keeps each item's offer count in the
 * player profile, and each SalesAndPromotionsOffer works out its own discount and message. A
 * chosen offer waits in a queue until Update sees the race-selection menu, then becomes the active
 * offer that is priced, accepted or declined.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Boomlagoon.JSON;

/// <summary>
/// Holds the race being recorded in jsonData and eventArrayData. Both are replaced at each
/// RecordMonsterStart, so only the latest race is kept.
/// </summary>
public class RaceRecorder : Singleton<RaceRecorder>
{
    /// <summary>
    /// Each value is stored in the file as its integer position (Jump 0, Boost 1, Stunt 2) and cast
    /// back on playback, so reordering or inserting members changes the meaning of events already
    /// saved.
    /// </summary>
    public enum RaceEventType
    {
        Jump,
        Boost,
        Stunt
    }

    // JSON
    public const string startAccurancy = "start";
    /// <summary>
    /// RacePlaybackData.Initialize reads these keys through its own literal copies, so renaming one
    /// here stops saved files from loading that field.
    /// </summary>
    public const string finishTime = "finish";
    public const string events = "events";
    public const string eventTime = "t";
    public const string eventID = "id";
    public const string eventAccuracy = "acc";
    public const string eventSpeed = "spd";
    public const string monsterName = "monstername";
    public const string bikeName = "bikename";
    public const string bikeRating = "bikerating";
    public const string playerStatMaxRunSpeed = "maxrunspeed";
    public const string playerStatAcceleration = "acceleration";
    public const string bikeDecal = "bikedecal";
    public const string colorName = "colorname";
    public const string bikeColorR = "bikecolorr";
    public const string bikeColorG = "bikecolorg";
    public const string bikeColorB = "bikecolorb";

    /// <summary>
    /// Stays null until the first RecordMonsterStart runs with recording on; SaveToDisc checks for
    /// this.
    /// </summary>
    public JSONObject jsonData = null;
    JSONArray eventArrayData;

    /// <summary>
    /// All three Record methods return at once while this is false; SaveToDisc does not check it.
    /// </summary>
    public bool enableRecording = false;

    /// <summary>
    /// Writes the whole record as one JSON string to race.json in the working directory, replacing
    /// any earlier file. It writes whatever has been added so far, so calling it before
    /// RecordMonsterFinish saves a record with no events or finish time.
    /// </summary>
    public void SaveToDisc()
    {
        if (jsonData != null)
        {
            StreamWriter writer = new StreamWriter("race.json");

            writer.Write(jsonData.ToString());
            writer.Close();
        }
    }

    /// <summary>
    /// Starts a fresh record, dropping any earlier one, and snapshots the player's setup from
    /// RaceManager's current race setup data. The event array is created here but only joins
    /// jsonData in RecordMonsterFinish, so this call must come before any RecordMonsterEvent for
    /// the race.
    /// </summary>
    public void RecordMonsterStart(float accurancy)
    {
        if (enableRecording == false) return;

        jsonData = new JSONObject();
        eventArrayData = new JSONArray();

		jsonData.Add(monsterName, new JSONValue(RaceManager.Instance.currentRaceSetupData.playerMonsterName));
		jsonData.Add(bikeName, new JSONValue(RaceManager.Instance.currentRaceSetupData.playerBikeName));
        jsonData.Add(playerStatMaxRunSpeed, new JSONValue(RaceManager.Instance.currentRaceSetupData.playerStats.maxRunSpeed.value));
        jsonData.Add(playerStatAcceleration, new JSONValue(RaceManager.Instance.currentRaceSetupData.playerStats.acceleration.value));

        // The rating comes from the bike stats worked out for the active profile's active vehicle,
        // not from the race setup data.
        OBRIFEN.VehicleProfile activeVehicle = MonsterProfileManager.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
        var calcBikeUpgradeMatrix = GameManager.Instance.playerBikeData.GetVehicleStatsFromProfile(activeVehicle);
        jsonData.Add(bikeRating, new JSONValue(calcBikeUpgradeMatrix.rating));

        jsonData.Add(bikeDecal, new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.decalName));

        jsonData.Add(colorName, new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.colorName));

        // Each colour is stored as a four-number array in r, g, b, a order, and playback reads
        // indices 0 to 3 in that same order. Paint goes under bikecolorr, greenChannel under
        // bikecolorg and blueChannel under bikecolorb.
        JSONArray colorRData = new JSONArray();
        colorRData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.paint.r));
        colorRData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.paint.g));
        colorRData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.paint.b));
        colorRData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.paint.a));
        jsonData.Add(bikeColorR, colorRData);

        JSONArray colorGData = new JSONArray();
        colorGData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.greenChannel.r));
        colorGData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.greenChannel.g));
        colorGData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.greenChannel.b));
        colorGData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.greenChannel.a));
        jsonData.Add(bikeColorG, colorGData);

        JSONArray colorBData = new JSONArray();
        colorBData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.blueChannel.r));
        colorBData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.blueChannel.g));
        colorBData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.blueChannel.b));
        colorBData.Add(new JSONValue(RaceManager.Instance.currentRaceSetupData.playerCustomization.blueChannel.a));
        jsonData.Add(bikeColorB, colorBData);

        jsonData.Add(RaceRecorder.startAccurancy, new JSONValue(accurancy));
    }

    /// <summary>
    /// Appends one event with its time, enum id, accuracy and speed. Accuracy and speed default to
    /// 0; on playback only Jump reads them. Events are kept in call order.
    /// </summary>
    public void RecordMonsterEvent(RaceEventType eventType, float time, float accuracy = 0.0f, float speed = 0.0f)
    {
        if (enableRecording == false) return;

        JSONObject eventJsonData = new JSONObject();

        eventJsonData.Add(eventTime, new JSONValue(time));
        eventJsonData.Add(eventID, new JSONValue((int)eventType));
        eventJsonData.Add(eventAccuracy, new JSONValue(accuracy));
        eventJsonData.Add(eventSpeed, new JSONValue(speed));
        
        eventArrayData.Add(eventJsonData);
    }

    /// <summary>
    /// Needs RecordMonsterStart to have run for this race, since it uses both jsonData and
    /// eventArrayData. Only after this call does the record contain the events and the finish time.
    /// </summary>
    public void RecordMonsterFinish(float time)
    {
        if (enableRecording == false) return;

        jsonData.Add(RaceRecorder.events, eventArrayData);
        jsonData.Add(RaceRecorder.finishTime, new JSONValue(time));
    }
}

namespace OBRIFEN
{
    /// <summary>
    /// One discountable item and how often it has been offered. Only the type, item name, times
    /// offered and m_Accepted are serialized. The discount and message are rebuilt by ActivateOffer
    /// each time the offer is made.
    /// </summary>
    public class SalesAndPromotionsOffer
    {
        public enum eType
        {
            Uninitialized,
            Bike,
            Costume,
            Consumable,
        }
        [Newtonsoft.Json.JsonProperty]
        public eType m_Type = eType.Uninitialized;
        [Newtonsoft.Json.JsonProperty]
        public int m_TimesOffered;

        [Newtonsoft.Json.JsonProperty]
        public string m_Item = string.Empty;
        /// <summary>
        /// Percentage off, read by SalesAndPromotionsManager._GetSalePrice. It is 50 until
        /// ActivateOffer sets it from the settings.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public int m_Discount = 50;
        [Newtonsoft.Json.JsonIgnore]
        public string m_LocalizedMsg = string.Empty;
        [Newtonsoft.Json.JsonProperty]
        public int m_Accepted = 0;

        public SalesAndPromotionsOffer(string item, eType t)
        {
            m_Item = item;
            m_Type = t;
            m_TimesOffered = 0;
            m_Accepted = 0;
            m_Discount = 50;
        }

        /// <summary>
        /// Counts one more showing and picks the discount tier from the new count: 1 uses the First
        /// setting, 2 the Second, and 3 or more the Third. For example, a costume shown a second
        /// time with CostumeDiscountSecond at 30.7 gets m_Discount 30, since the int cast
        /// truncates. The chosen key goes through MonsterUtility.Localize and is then formatted
        /// with the discount as {0}.
        /// </summary>
        public void ActivateOffer()
        {
            m_TimesOffered++;
            // Consumable and Uninitialized offers keep this format string and their current
            // m_Discount, because neither branch below matches them.
            string string_m_Discount = "Error! Discount:{0}";

            if (m_Type == eType.Bike)
            {
                string_m_Discount = SalesAndPromotionsManager.Instance.m_BikeDiscountLoc;

                // The count was raised just above, so here it is at least 1 for any offer whose
                // stored count was not negative.
                if (m_TimesOffered <= 1) //first
                {
                    m_Discount = (int)SalesAndPromotionsManager.Instance.m_DiscountBikeFirst;
                }
                else if (m_TimesOffered == 2) //second
                {
                    m_Discount = (int)SalesAndPromotionsManager.Instance.m_DiscountBikeSecond;
                }
                else //third
                {
                    m_Discount = (int)SalesAndPromotionsManager.Instance.m_DiscountBikeThird;
                }

            }
            else if (m_Type == eType.Costume)
            {
                string_m_Discount = SalesAndPromotionsManager.Instance.m_CostumeDiscountLoc;

                if (m_TimesOffered <= 1) //first
                {
                    m_Discount = (int)SalesAndPromotionsManager.Instance.m_DiscountCostumeFirst;
                }
                else if (m_TimesOffered == 2) //second
                {
                    m_Discount = (int)SalesAndPromotionsManager.Instance.m_DiscountCostumeSecond;
                }
                else //third
                {
                    m_Discount = (int)SalesAndPromotionsManager.Instance.m_DiscountCostumeThird;
                }

            }

            string_m_Discount = MonsterUtility.Localize(string_m_Discount);
            m_LocalizedMsg = string.Format(string_m_Discount, m_Discount);
        }


        /// <summary>
        /// Sends the event name l with the offer's type, item and times offered as string
        /// parameters; the discount is not included.
        /// </summary>
        public void LogOffer(string l)
        {
            Dictionary<string, string> p = new Dictionary<string, string>();

            p["Type"] = m_Type.ToString();
            p["Item"] = m_Item;
            p["TimesOffered"] = m_TimesOffered.ToString();

            MainAnalytics.Log(l, p);
        }

        /// <summary>
        /// Called from SalesAndPromotionsManager.OnPurchase when the bought item matches the active
        /// offer.
        /// </summary>
        public void OnAccept()
        {
            LogOffer("Sales_Offer_Accepted");
        }

        /// <summary>
        /// Called from UserBackedOutOfOffer just before the active offer is cleared.
        /// </summary>
        public void OnDeny()
        {
            LogOffer("Sales_Offer_Denied");
        }
    }

    /// <summary>
    /// Per-profile offer history keyed by item name, plus the race countdown to the next offer. The
    /// manager takes this object from the active profile in OnPlayerProfileLoaded, so changes made
    /// here land in that profile's data.
    /// </summary>
    [System.Serializable]
    public class SalesAndPromotionsData
    {
        /// <summary>
        /// Keys are costume names or bike prefab names, so a costume and a bike with the same name
        /// share one entry.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        Dictionary<string, SalesAndPromotionsOffer> dictionaryOffers = new Dictionary<string, SalesAndPromotionsOffer>();

        /// <summary>
        /// Races left before the next offer search. 5 is the starting value for new data;
        /// OnRaceFinished later resets it from the SalePopupFrequency setting.
        /// </summary>
        [Newtonsoft.Json.JsonProperty]
        public int m_OfferTimeout = 5;


        public SalesAndPromotionsData()
        {


        }

        /// <summary>
        /// Forgets every offer count, so all items count as never offered; m_OfferTimeout is left
        /// unchanged.
        /// </summary>
        public void Reset()
        {
            dictionaryOffers.Clear();
        }

        /// <summary>
        /// Returns the stored offer for name, creating it with the given type when it is missing,
        /// then activates it, so each call counts one more showing. An existing entry keeps its
        /// original type even if a different type is passed.
        /// </summary>
        public SalesAndPromotionsOffer AddNewOffer(string name, SalesAndPromotionsOffer.eType type)
        {
            SalesAndPromotionsOffer offer = null;

            // already have an offer for this name
            if (dictionaryOffers.ContainsKey(name))
            {
                offer = dictionaryOffers[name];
            }
            else
            {
                offer = new SalesAndPromotionsOffer(name, type);
                dictionaryOffers.Add(name, offer);
            }

            offer.ActivateOffer();

            return offer;
        }

        /// <summary>
        /// Returns the costumes whose offer count equals offeredcount and treats costumes with no
        /// entry as offered zero times. For example, with entries {A: 1} and list [A, B],
        /// offeredcount 0 gives [B] and offeredcount 1 gives [A]. The input order is kept.
        /// </summary>
        public List<MonsterPlayerCostumeListImporter.CostumeElement> FilterByDiscountedCount(List<MonsterPlayerCostumeListImporter.CostumeElement> list, int offeredcount)
        {
            List<MonsterPlayerCostumeListImporter.CostumeElement> retval = new List<MonsterPlayerCostumeListImporter.CostumeElement>();

            for (int i = 0; i < list.Count; i++)
            {
                if (dictionaryOffers.ContainsKey(list[i].Costume_Name))
                {
                    if (dictionaryOffers[list[i].Costume_Name].m_TimesOffered == offeredcount)
                    {
                        retval.Add(list[i]);
                    }
                }
                else if (offeredcount == 0) //first offer
                {
                    retval.Add(list[i]);
                }
            }

            return retval;
        }

        /// <summary>
        /// Same rule for bikes, matched by Prefab_Name.
        /// </summary>
        public List<Entity_Bike_Basic_Info.BikeElement> FilterByDiscountedCount(List<Entity_Bike_Basic_Info.BikeElement> list, int offeredcount)
        {
            List<Entity_Bike_Basic_Info.BikeElement> retval = new List<Entity_Bike_Basic_Info.BikeElement>();

            for (int i = 0; i < list.Count; i++)
            {
                if (dictionaryOffers.ContainsKey(list[i].Prefab_Name))
                {
                    if (dictionaryOffers[list[i].Prefab_Name].m_TimesOffered == offeredcount)
                    {
                        retval.Add(list[i]);
                    }
                }
                else if (offeredcount == 0) //first offer
                {
                    retval.Add(list[i]);
                }
            }

            return retval;
        }
    }

    /// <summary>
    /// Decides when offers happen and what they cost. ApplySettings copies the discount and
    /// frequency values from the Sales Settings group. m_QueuedOffer holds a chosen offer until the
    /// menu reaches race selection. m_ActiveOffer is the offer being shown and priced until it is
    /// bought or declined.
    /// </summary>
    public class SalesAndPromotionsManager : Singleton<SalesAndPromotionsManager>
    {
        public bool m_DebugOutput = true;

        public SalesAndPromotionsData m_Data = new SalesAndPromotionsData();

        /// <summary>
        /// One-shot flag: Update clears it and runs FindBestOffer on the next frame that passes the
        /// settings check.
        /// </summary>
        public bool m_DoOffer = false;

        //Sale Settings
        public float m_DiscountBikeFirst;
        /// <summary>
        /// Each Alias names the setting whose value ApplySettings copies into the float field
        /// declared just above it.
        /// </summary>
        GameSettings.Alias m_DiscountBikeFirstSA = new GameSettings.Alias("BikeDiscountFirst");

        public float m_DiscountBikeSecond;
        GameSettings.Alias m_DiscountBikeSecondSA = new GameSettings.Alias("BikeDiscountSecond");

        public float m_DiscountBikeThird;
        GameSettings.Alias m_DiscountBikeThirdSA = new GameSettings.Alias("BikeDiscountThird");

        public float m_DiscountCostumeFirst;
        GameSettings.Alias m_DiscountCostumeFirstSA = new GameSettings.Alias("CostumeDiscountFirst");

        public float m_DiscountCostumeSecond;
        GameSettings.Alias m_DiscountCostumeSecondSA = new GameSettings.Alias("CostumeDiscountSecond");

        public float m_DiscountCostumeThird;
        GameSettings.Alias m_DiscountCostumeThirdSA = new GameSettings.Alias("CostumeDiscountThird");

        public float m_DiscountConsumable;
        GameSettings.Alias m_DiscountConsumableSA = new GameSettings.Alias("DiscountConsumable");

        /// <summary>
        /// Read with GetInt, so it holds a whole number. It becomes m_OfferTimeout after each offer
        /// search.
        /// </summary>
        public float m_PopupFrequency;
        GameSettings.Alias m_FrequencySA = new GameSettings.Alias("SalePopupFrequency");

        GameSettings.SettingsGroup m_Settings = new GameSettings.SettingsGroup("Sales Settings");

        public List<MonsterPlayerCostumeListImporter.CostumeElement> m_AvailableCostumes;
        public List<Entity_Bike_Basic_Info.BikeElement> m_AvailableBikes;

        /// <summary>
        /// The same key is used for every tier; only the discount number changes between the first,
        /// second and third offer.
        /// </summary>
        public string m_BikeDiscountLoc = "Menus/loc_men_specialoffer_msg_bike_first";
        public string m_CostumeDiscountLoc = "Menus/loc_men_specialoffer_msg_costume_first";
        public string m_ConsumableDiscountLoc = string.Empty;

        /// <summary>
        /// The _Select methods search offer counts 0 up to m_MaxOfferCount - 1. With 3, an item
        /// already offered three times is not picked by them again.
        /// </summary>
        public static int m_MaxOfferCount = 3;


        /// <summary>
        /// Set by QueueOffer and moved into m_ActiveOffer by PresentOffer.
        /// </summary>
        SalesAndPromotionsOffer m_QueuedOffer;
        public SalesAndPromotionsOffer m_ActiveOffer;

        public SalesAndPromotionsPopup m_SalesPopup;

        /// <summary>
        /// Shares the profile's data object instead of keeping its own, so offer counts and the
        /// countdown persist with the profile.
        /// </summary>
        public void OnPlayerProfileLoaded()
        {
            m_Data = MonsterProfileManager.Instance.activeProfile.m_SalesAndPromotionsData;
        }

        /// <summary>
        /// Passed to GameSettings.Check in Update as the callback for this settings group.
        /// </summary>
        public void ApplySettings()
        {
            m_DiscountBikeFirst = m_Settings.GetFloat(m_DiscountBikeFirstSA);
            m_DiscountBikeSecond = m_Settings.GetFloat(m_DiscountBikeSecondSA);
            m_DiscountBikeThird = m_Settings.GetFloat(m_DiscountBikeThirdSA);

            m_DiscountCostumeFirst = m_Settings.GetFloat(m_DiscountCostumeFirstSA);
            m_DiscountCostumeSecond = m_Settings.GetFloat(m_DiscountCostumeSecondSA);
            m_DiscountCostumeThird = m_Settings.GetFloat(m_DiscountCostumeThirdSA);

            m_DiscountConsumable = m_Settings.GetFloat(m_DiscountConsumableSA);

            m_PopupFrequency = m_Settings.GetInt(m_FrequencySA);
        }

        /// <summary>
        /// Tries the least-offered costumes first, with offer count 0, then 1, then 2, stops at the
        /// first group that is not empty, and picks one from it at random. It returns false without
        /// queuing anything when the list is empty or every costume has reached m_MaxOfferCount.
        /// The chosen costume's count is raised here, before it is shown.
        /// </summary>
        public bool _SelectCostumeOffer()
        {
            DebugOutput("Selecting Costume Offer");

            List<MonsterPlayerCostumeListImporter.CostumeElement> filteredCostumes = new List<MonsterPlayerCostumeListImporter.CostumeElement>();


            for (int i = 0; i < m_MaxOfferCount; i++)
            {
                filteredCostumes = m_Data.FilterByDiscountedCount(m_AvailableCostumes, i);

                if (filteredCostumes.Count > 0)
                {
                    break;
                }
            }

            if (filteredCostumes.Count == 0)
            {
                return false;
            }

            // With int arguments, Random.Range excludes the upper bound, so the result is always a
            // valid index.
            MonsterPlayerCostumeListImporter.CostumeElement costume = filteredCostumes[Random.Range(0, filteredCostumes.Count)];

            SalesAndPromotionsOffer offer = m_Data.AddNewOffer(costume.Costume_Name, SalesAndPromotionsOffer.eType.Costume);

            QueueOffer(offer);

            return true;
        }

        /// <summary>
        /// Same search as _SelectCostumeOffer, run over m_AvailableBikes and keyed by Prefab_Name.
        /// </summary>
        public bool _SelectBikeOffer()
        {
            DebugOutput("Selecting Bike Offer");

            List<Entity_Bike_Basic_Info.BikeElement> filteredBikes = new List<Entity_Bike_Basic_Info.BikeElement>();

            for (int i = 0; i < m_MaxOfferCount; i++)
            {
                filteredBikes.Clear();
                filteredBikes = m_Data.FilterByDiscountedCount(m_AvailableBikes, i);

                if (filteredBikes.Count > 0)
                {
                    break;
                }
            }

            if (filteredBikes.Count == 0)
            {
                return false;
            }

            Entity_Bike_Basic_Info.BikeElement bike = filteredBikes[Random.Range(0, filteredBikes.Count)];

            SalesAndPromotionsOffer offer = m_Data.AddNewOffer(bike.Prefab_Name, SalesAndPromotionsOffer.eType.Bike);

            QueueOffer(offer);

            return true;
        }

        public void _SelectConsumableOffer()
        {
        }

        public void DebugOutput(string s)
        {
            if (m_DebugOutput)
            {
                Debug.Log(s);
            }
        }

        /// <summary>
        /// True only when an offer is active and its item name equals item in a case-sensitive
        /// comparison. The offer's type is not checked.
        /// </summary>
        bool _IsOnSale(string item)
        {
            if (m_ActiveOffer == null)
            {
                return false;
            }

            return (string.Compare(m_ActiveOffer.m_Item, item) == 0);
        }

        /// <summary>
        /// Takes m_Discount percent off, truncates, and never goes below 1. For 75 gems at 33
        /// percent: 75 * 33 / 100 = 24.75, 75 - 24.75 = 50.25, returned as 50. A 1-gem item at 50
        /// percent gives 0.5, raised to 1. It reads m_ActiveOffer without a check, so callers must
        /// check it first.
        /// </summary>
        int _GetSalePrice(double originalprice)
        {
            double discount = (originalprice * m_ActiveOffer.m_Discount) / 100;
            double price = originalprice - discount;

            if (price < 1)
            {
                price = 1;
            }

            return (int)price;
        }

        /// <summary>
        /// Ends the sale only when the item bought is the one on offer; any other purchase leaves
        /// the offer active.
        /// </summary>
        public void OnPurchase(string item)
        {
            if (_IsOnSale(item))
            {
                m_ActiveOffer.OnAccept();
                m_ActiveOffer = null;
            }
        }

        /// <summary>
        /// Matches by Prefab_Name, the same key used when this bike's offer was made.
        /// </summary>
        public bool IsOnSale(Entity_Bike_Basic_Info.BikeElement bike)
        {
            if (m_ActiveOffer == null)
            {
                return false;
            }

            return _IsOnSale(bike.Prefab_Name);
        }

        /// <summary>
        /// Returns 0 with no active offer, otherwise the percentage set by the last ActivateOffer.
        /// </summary>
        public int GetDiscountPercentage()
        {
            if (m_ActiveOffer == null)
            {
                return 0;
            }

            return m_ActiveOffer.m_Discount;
        }

        /// <summary>
        /// Applies the active discount to Price_Gem for whatever bike is passed and does not check
        /// that it is the bike on sale. With no active offer it returns 1 instead of the price, so
        /// its result only means something after IsOnSale is true.
        /// </summary>
        public int GetSalePrice(Entity_Bike_Basic_Info.BikeElement bike)
        {
            if (m_ActiveOffer == null)
            {
                return 1;
            }

            return _GetSalePrice(bike.Price_Gem);
        }

        public bool IsOnSale(MonsterPlayerCostumeListImporter.CostumeElement costume)
        {
            if (m_ActiveOffer == null)
            {
                return false;
            }

            return _IsOnSale(costume.Costume_Name);
        }

        /// <summary>
        /// Same as the bike overload, applied to Gem_cost.
        /// </summary>
        public int GetSalePrice(MonsterPlayerCostumeListImporter.CostumeElement costume)
        {
            if (m_ActiveOffer == null)
            {
                return 1;
            }

            return _GetSalePrice(costume.Gem_cost);
        }

        /// <summary>
        /// Rebuilds the candidate lists, picks bikes or costumes with equal chance among the types
        /// that have candidates, and passes control to the matching _Select method, which queues
        /// the offer. Bikes come only from the highest unlocked tier that still has purchasable
        /// bikes; with tier 4 unlocked and nothing left in tiers 4 and 3, tier 2 is used. The
        /// _Select result is ignored, so a type whose items are all used up queues nothing this
        /// time.
        /// </summary>
        public void FindBestOffer()
        {
            DebugOutput("Finding Offer");

            m_AvailableCostumes = GameManager.Instance.costumeData.GetListOfPurchasableCostumes();
            int tierIndex = MonsterProfileManager.Instance.activeProfile.gameProgression.GetMaxUnlockedTierNum();
            // If the tier number is 0 or less, the loop below does not run and the emptied list
            // leaves bikes out.
            m_AvailableBikes.Clear();

            for (int i = tierIndex; i > 0; i--)
            {
                m_AvailableBikes = GameManager.Instance.playerBikeData.GetListOfPurchasableBikes(i);

                if (m_AvailableBikes.Count > 0)
                {
                    break;
                }
            }

            SalesAndPromotionsOffer.eType selected = SalesAndPromotionsOffer.eType.Uninitialized;
            List<SalesAndPromotionsOffer.eType> availableTypes = new List<SalesAndPromotionsOffer.eType>();

            //Add valid types
            {
                if (m_AvailableBikes.Count > 0)
                {
                    availableTypes.Add(SalesAndPromotionsOffer.eType.Bike);
                }

                if (m_AvailableCostumes.Count > 0)
                {
                    availableTypes.Add(SalesAndPromotionsOffer.eType.Costume);
                }
            }

            DebugOutput("Available Bikes: " + m_AvailableBikes.Count.ToString());
            DebugOutput("Available Costumes: " + m_AvailableCostumes.Count.ToString());

            if (availableTypes.Count <= 0)
            {
                // Nothing to Offer.
                MainAnalytics.Log("Sales_No_Valid_Offers");
                return;
            }
            else
            {
                selected = availableTypes[Random.Range(0, availableTypes.Count)];
            }

            switch (selected)
            {
                case SalesAndPromotionsOffer.eType.Bike:
                    _SelectBikeOffer();
                    break;
                case SalesAndPromotionsOffer.eType.Costume:
                    _SelectCostumeOffer();
                    break;
                case SalesAndPromotionsOffer.eType.Consumable:
                    _SelectConsumableOffer();
                    break;
            }
        }

        /// <summary>
        /// Replaces any offer still waiting. When called from the _Select methods, the replaced
        /// offer has already had its count raised.
        /// </summary>
        public void QueueOffer(SalesAndPromotionsOffer offer)
        {
            DebugOutput("QueueOffer");
            DebugOutput(offer.m_Item);
            DebugOutput("TimesOffered: " + offer.m_TimesOffered.ToString());

            m_QueuedOffer = offer;
        }

        /// <summary>
        /// Makes the queued offer the active one for pricing and opens the popup, so m_SalesPopup
        /// must already be set, either assigned or found in Start.
        /// </summary>
        public void PresentOffer()
        {
            m_ActiveOffer = m_QueuedOffer;
            m_QueuedOffer = null;
            m_SalesPopup.Activate(false);
        }

        /// <summary>
        /// Opens the popup with true and the screen the user is leaving.
        /// </summary>
        public void UserWantsToBackOut(MenuStateBaseScript screen)
        {
            m_SalesPopup.Activate(true,screen);
        }

        /// <summary>
        /// Logs the denial and ends the sale before running the screen's own back action.
        /// m_ActiveOffer must be set. A null screen only ends the sale.
        /// </summary>
        public void UserBackedOutOfOffer(MenuStateBaseScript screen)
        {
            m_ActiveOffer.OnDeny();
            m_ActiveOffer = null;

            if (screen != null)
            {
                screen.OnBackButtonPressed();
            }
        }

        /// <summary>
        /// Starting from 5, the first five counted races bring the timeout down to 0 and the sixth
        /// runs FindBestOffer. With SalePopupFrequency at 3, the next search then comes on the
        /// fourth counted race after that. The timeout is reset even when no offer could be queued.
        /// </summary>
        public void OnRaceFinished(RaceManager.RaceSessionStats stats)
        {
            if (m_SalesPopup == null)
            {
                // We do not have a sales popup  -  skip this step.
                return;
            }

            if (MonsterProfileManager.Instance.activeProfile.tutorialProgression.tutorialModeActive)
            {
                // Tutorial races don't count.
                return;
            }

            // An offer is picked once the counter has run down, then it starts again from the
            // "SalePopupFrequency" setting.
            if (m_Data.m_OfferTimeout > 0)
            {
                m_Data.m_OfferTimeout--;
            }
            else
            {
                FindBestOffer();
                m_Data.m_OfferTimeout = (int)m_PopupFrequency;
            }
        }

        /// <summary>
        /// When no popup was assigned, it takes the first SalesAndPromotionsPopup among
        /// MenuMainScript's children, inactive ones included. If there is none, the field stays
        /// null and OnRaceFinished skips offers.
        /// </summary>
        void Start()
        {
            if (m_SalesPopup == null)
            {
                SalesAndPromotionsPopup[] r_SalesPopups = MenuMainScript.Instance.transform.GetComponentsInChildren<SalesAndPromotionsPopup>(true);

                if (r_SalesPopups.Length > 0)
                {
                    m_SalesPopup = r_SalesPopups[0];
                }
            }

            m_ActiveOffer = null;
            m_QueuedOffer = null;
        }

        /// <summary>
        /// Nothing runs on a frame where GameSettings.Check returns false. A queued offer waits
        /// until the main menu is in RaceSelection and is then presented once, since PresentOffer
        /// empties the queue.
        /// </summary>
        void Update()
        {
            if (GameSettings.Check(m_Settings, ApplySettings) == false)
            {
                return;
            }

            if (m_DoOffer)
            {
                m_DoOffer = false;
                FindBestOffer();
            }

            if (m_QueuedOffer != null)
            {
                if (MenuMainScript.Instance.menuState == MenuMainScript.MenuState.RaceSelection)
                {
                    PresentOffer();
                }
            }
        }
    }
}
