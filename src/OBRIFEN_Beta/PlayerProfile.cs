/*
 * Opens the old binary player profile from the app's persistent data folder and fills a set of
 * section objects from it. Load first checks a header made of a magic string and a version number.
 * Each section then reads its own part of the stream in a fixed order, followed by the player id,
 * the installation id and a birth year. The static colour and string-list helpers give all
 * sections one shared layout for those values. Any exception is logged and Load returns false,
 * with loaded left false.
 */
using System.IO;
using System;
using UnityEngine;
using System.Collections.Generic;

namespace OBRIFEN_Beta
{
  public class PlayerProfile
  {
    public bool loaded;
    public string playerName;
    public string fileName;
    public GameOptions gameOptions;
    public EconomySystem economy;
    public Statistics statistics;

    public GameProgression gameProgression;
    public PlayerProgression playerProgression;
    public DeliveryData delivery;
    public DailyRaceProgress dailyProgression;
    public DriverProfile driverProfile;
    public TutorialProgression tutorialProgression;
    public VehicleDatabase vehicleDatabase;

    public string PlayerID = string.Empty;
    public string InstallationID = string.Empty;
    public int birthdayYear;

    /// <summary>
    /// A file is accepted only when its header has exactly this string and version; any other
    /// version, older or newer, is rejected.
    /// </summary>
    private static string magic = "MP";
    private static int version = 29;
    public static string profileFolder = "/profile/";

    public PlayerProfile(string name)
    {
      fileName = name;

      gameOptions = new GameOptions();
      delivery = new DeliveryData();
      economy = new EconomySystem();
      playerProgression = new PlayerProgression();
      gameProgression = new GameProgression();
      dailyProgression = new DailyRaceProgress();
      driverProfile = new DriverProfile();
      vehicleDatabase = new VehicleDatabase();
      statistics = new Statistics();
      tutorialProgression = new TutorialProgression();
    }

    /// <summary>
    /// Four floats in r, g, b, a order, the same layout ReadColor reads back.
    /// </summary>
    public static void WriteColor(BinaryWriter bw, Color c)
    {
      bw.Write(c.r);
      bw.Write(c.g);
      bw.Write(c.b);
      bw.Write(c.a);
    }

    /// <summary>
    /// An Int32 count followed by each string in BinaryWriter's length-prefixed form.
    /// </summary>
    public static void WriteStringList(BinaryWriter bw, List<string> list)
    {
      bw.Write(list.Count);
      foreach (string s in list)
        bw.Write(s);
    }

    public static Color ReadColor(BinaryReader br)
    {
      float r = br.ReadSingle();
      float g = br.ReadSingle();
      float b = br.ReadSingle();
      float a = br.ReadSingle();

      return new Color(r, g, b, a);
    }

    /// <summary>
    /// Clears the target list first, so reading replaces its contents; a count of zero leaves it
    /// empty.
    /// </summary>
    public static void ReadStringList(BinaryReader br, List<string> list)
    {
      list.Clear();

      int count = br.ReadInt32();
      for (int i = 0; i < count; i++)
      {
        string s = br.ReadString();
        list.Add(s);
      }
    }

    public string getPath()
    {
      return UnityEngine.Application.persistentDataPath + profileFolder;
    }

    /// <summary>
    /// Rejecting closes the reader, which also closes the underlying stream, so Load must not touch
    /// the stream after a false result.
    /// </summary>
    private bool isValid(BinaryReader br)
    {
      string checkmagic = br.ReadString();
      if (string.Compare(checkmagic, magic) != 0)
      {
        br.Close();
        return false;
      }

      int checkVersion = br.ReadInt32();
      if (checkVersion != version)
      {
        br.Close();
        return false;
      }

      return true;
    }

    private bool setValid(BinaryWriter bw)
    {
      bw.Write(magic);
      bw.Write(version);

      return true;
    }

    public bool Load()
    {
      string path = getPath() + fileName;
      loaded = false;

      try
      {
        if (!System.IO.File.Exists(path))
          return false;

        // FileShare.None keeps any other open of the file out while it is being read.
        Stream file = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.None);

        try
        {
          if (file != null)
          {
            BinaryReader br = new BinaryReader(file);
            if (!isValid(br))
              return false;

            // The order matches the file layout. Each section reads exactly its own bytes, so
            // reordering these calls, or a section reading one value too many, shifts everything
            // after it.
            gameOptions.Load(br);
            delivery.Load(br);
            economy.Load(br);
            playerProgression.Load(br);
            gameProgression.Load(br);
            dailyProgression.Load(br);
            driverProfile.Load(br);
            vehicleDatabase.Load(br);
            statistics.Load(br);
            tutorialProgression.Load(br);

            PlayerID = br.ReadString();
            InstallationID = br.ReadString();
            birthdayYear = br.ReadInt32();
            br.Close();

            // Set only after every section and the trailing fields have been read.
            loaded = true;
            return true;
          }
        }
        catch (Exception e)
        {
          Debug.LogException(e);
          file.Close();
        }
      }
      catch (Exception e)
      {
        Debug.LogError("Error reading profile");
        Debug.LogException(e);
      }

      return false;
    }
  }
}
