/*
 * One vehicle record of the old binary profile, with its parts, colours, decals and tune-up count.
 * Load fills the record in place from the shared stream and is called once per vehicle by
 * VehicleDatabase, so it must consume exactly the record's bytes. ApplyOldProfile then copies the
 * result into the new JSON profile.
 */
using System.IO;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace OBRIFEN_Beta
{
  public class VehicleProfile
  {
    [Serializable]
    public class PartStatus
    {
      public eStatus status = eStatus.ePurchasable;
      public float orderTime = 0;
    }

    [Serializable]
    public class PartType
    {
      public string name = string.Empty;
      public int equippedIndex = 0;
      public List<PartStatus> upgradeStatus = new List<PartStatus>();
    }

    public enum eStatus
    {
      eUnavailable = -2,
      ePurchasable = -1,
      eDelivery = 0,
      eAvailable = 1,
      eEquipped = 2
    }

    public float orderTime;
    public eStatus status = eStatus.ePurchasable;

    public string vehicleName;
    public List<PartType> upgradePartsList = new List<PartType>();
    public string colorName = string.Empty;

    public Color colorRed = Color.white;
    public Color colorGreen = Color.white;
    public Color colorBlue = Color.white;

    public string usedDecal = "Decal00";

    public string effect = string.Empty;
    public string flagTexture = string.Empty;
    public List<string> unlockedDecals = new List<string>();
    public List<string> unlockedPaints = new List<string>();

    private int _tuneUpCount;

    public int tuneUpCount
    {
      get { return _tuneUpCount; }
      set { }
    }

    /// <summary>
    /// For each part it reads the name, the equipped index, and then an Int32 status count followed
    /// by that many status and order-time pairs. Statuses are stored as Int32 and cast straight to
    /// eStatus, so an unknown number becomes an unnamed enum value instead of failing.
    /// </summary>
    public void Load(BinaryReader br)
    {
      vehicleName = br.ReadString();
      status = (eStatus)br.ReadInt32();

      int upgPartsCount = br.ReadInt32();

      upgradePartsList.Clear();
      for (int i = 0; i < upgPartsCount; i++)
      {
        PartType pt = new PartType();
        pt.name = br.ReadString();
        pt.equippedIndex = br.ReadInt32();

        // The part is added before its statuses are read; the list holds it by reference, so the
        // statuses still end up in it.
        upgradePartsList.Add(pt);

        int upgStatCount = br.ReadInt32();
        for (int j = 0; j < upgStatCount; j++)
        {
          PartStatus ps = new PartStatus();
          ps.status = (eStatus)br.ReadInt32();
          ps.orderTime = br.ReadSingle();

          pt.upgradeStatus.Add(ps);
        }
      }

      colorName = br.ReadString();

      // Each colour is four floats, as written by PlayerProfile.WriteColor.
      colorRed = PlayerProfile.ReadColor(br);
      colorGreen = PlayerProfile.ReadColor(br);
      colorBlue = PlayerProfile.ReadColor(br);

      usedDecal = br.ReadString();

      PlayerProfile.ReadStringList(br, unlockedDecals);
      PlayerProfile.ReadStringList(br, unlockedPaints);

      _tuneUpCount = br.ReadInt32();
    }
  }
}
