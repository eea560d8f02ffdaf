/*
 * Holds a vehicle's saved state in the current JSON format and converts a vehicle record read from
 * the old binary profile into it. Values that have a property over them are stored in private or
 * short-named fields marked for Json.NET, and the property itself is marked JsonIgnore, so each
 * value is written once under its field name. ApplyOldProfile copies the old record field by
 * field. It rebuilds the parts and their upgrade statuses and keeps only the decals that the
 * game's decal dictionary still knows. The tune-up count changes only through its methods, because
 * its property setter does nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace OBRIFEN
{
  public class VehicleProfile
  {
    /// <summary>
    /// One upgrade level's state and order time; in the JSON the keys are s and ot.
    /// </summary>
    public class PartStatus
    {
      [JsonIgnore]
      public eStatus status
      {
        get { return s; }
        set { s = value; }
      }

      [JsonIgnore]
      public float orderTime
      {
        get { return ot; }
        set { ot = value; }
      }

      [JsonProperty]
      private eStatus s = eStatus.ePurchasable;
      [JsonProperty]
      private float ot = 0;
    }

    public class PartType
    {
      [JsonProperty]
      public string name = string.Empty;
      [JsonProperty]
      public int eqIdx = 0;

      [JsonIgnore]
      public List<PartStatus> upgradeStatus
      {
        get { return us; }
        set { us = value; }
      }
      
      [JsonProperty]
      public List<PartStatus> us = new List<PartStatus>();
    }

    /// <summary>
    /// The numbers match the old enum value for value, which lets ApplyOldProfile convert with a
    /// plain cast.
    /// </summary>
    public enum eStatus
    {
      eUnavailable = -2,
      ePurchasable = -1,
      eDelivery = 0,
      eAvailable = 1,
      eEquipped = 2
    }
    
    [JsonIgnore]
    public eStatus status
    {
      get { return s; }
      set { s = value; }
    }

    [JsonIgnore]
    public float orderTime
    {
      get { return ot; }
      set { ot = value; }
    }

    [JsonProperty]
    private eStatus s = eStatus.ePurchasable;  
    [JsonProperty]
    private float ot;
    
    [JsonProperty]
    public string vehicleName;
    [JsonProperty]
    public List<PartType> upgParts = new List<PartType>();
    [JsonProperty]
    public string colorName = string.Empty;

    [JsonIgnore]
    public Color colorRed
    {
      // Colours are stored as ints through MonsterUtility, so the JSON holds one number per colour
      // and each read converts back with IntToColor.
      get { return MonsterUtility.IntToColor(m_CR); }
      set { m_CR = MonsterUtility.ColorToInt(value); }
    }

    [JsonIgnore]
    public Color colorGreen
    {
      get { return MonsterUtility.IntToColor(m_CG); }
      set { m_CG = MonsterUtility.ColorToInt(value); }
    }

    [JsonIgnore]
    public Color colorBlue
    {
      get { return MonsterUtility.IntToColor(m_CB); }
      set { m_CB = MonsterUtility.ColorToInt(value); }
    }

    [JsonProperty]
    private int m_CR;
    [JsonProperty]
    private int m_CG;
    [JsonProperty]
    private int m_CB;

    [JsonProperty]
    public string usedDecal = "Decal00";
    [JsonProperty]
    public List<string> unlockedDecals = new List<string>();
    [JsonProperty]
    public List<string> unlockedPaints = new List<string>();

    [JsonProperty]
    private int _tuneUpCount = 0;

    public int tuneUpCount
    {
      get { return _tuneUpCount; }
      // Assignments are ignored; the count changes only through SetTuneUp, UseTuneUp or
      // deserialization.
      set { }
    }

    /// <summary>
    /// Only raises the count: with 3 stored, SetTuneUp(2) keeps 3 and SetTuneUp(5) gives 5.
    /// </summary>
    public void SetTuneUp(int target)
    {
      if (_tuneUpCount < target)
      {
        _tuneUpCount = target;
      }
    }

    /// <summary>
    /// Spends one tune-up and returns true, or returns false at zero, so the count never drops
    /// below zero here.
    /// </summary>
    public bool UseTuneUp()
    {
      if (_tuneUpCount > 0)
      {
        _tuneUpCount--;

        return true;
      }

      return false;
    }
    
    public bool isDecalUnlocked(string d)
    {
      return unlockedDecals.Contains(d);
    }

    public bool isPaintUnlocked(string d)
    {
      return unlockedPaints.Contains(d);
    }
    
    /// <summary>
    /// Returns the first part with this name. When none exists it appends a new empty one (eqIdx 0,
    /// no statuses) and returns that, so a lookup can also grow upgParts.
    /// </summary>
    public PartType GetPartType(string pt)
    {
      for (int i = 0; i < upgParts.Count; i++)
      {
        if (upgParts[i].name == pt)
          return upgParts[i];
      }

      PartType newPt = new PartType();
      newPt.name = pt;
      upgParts.Add(newPt);
      return newPt;
    }

    /// <summary>
    /// Adds the old parts after any already in upgParts. Returns an error score of 10 for each
    /// decal the dictionary no longer has, the used decal included: two lost unlocked decals plus a
    /// lost used decal give 30.
    /// </summary>
    public int ApplyOldProfile(PlayerProfile pp, OBRIFEN_Beta.VehicleProfile vp)
    {
      int err = 0;

      vehicleName = vp.vehicleName;
      // Both enums use the same numbers, so the cast keeps the meaning.
      status = (eStatus)vp.status;
      orderTime = vp.orderTime;

      foreach (OBRIFEN_Beta.VehicleProfile.PartType opt in vp.upgradePartsList)
      {
        PartType upt = new PartType();
        upt.eqIdx = opt.equippedIndex;
        upt.name = opt.name;

        foreach (OBRIFEN_Beta.VehicleProfile.PartStatus ups in opt.upgradeStatus)
        {
          PartStatus ops = new PartStatus();
          ops.orderTime = ups.orderTime;
          ops.status = (eStatus)ups.status;

          upt.upgradeStatus.Add(ops);
        }

        upgParts.Add(upt);
      }

      // The old decals are kept where the decal dictionary still has them.
      foreach (string d in vp.unlockedDecals)
      {
        bool donePos = Singleton<GameManager>.Instance.decalData.decalDictionary.ContainsKey(d);
        if (donePos == false)
          err += 10;
        else
          unlockedDecals.Add(d);
      }

      // When the used decal is gone it is not copied, and usedDecal keeps its current value, which
      // is "Decal00" on a new profile.
      bool useDecalDone = Singleton<GameManager>.Instance.decalData.decalDictionary.ContainsKey(vp.usedDecal);
      if (useDecalDone == false)
        err += 10;
      else
        usedDecal = vp.usedDecal;

      colorName = vp.colorName;

      // These go through the colour setters, so the old Color values are turned into the stored
      // ints.
      colorRed = vp.colorRed;
      colorGreen = vp.colorGreen;
      colorBlue = vp.colorBlue;

      return err;
    }
  }
}
