/*
 * Loads a race definition from a JSON text asset in Resources: its name, scene, rating and one bot
 * stats entry for each listed bot file.
 */
using Boomlagoon.JSON;
using UnityEngine;

public class RaceData
{
  public int raceRating;
  public string raceName;
  public string raceFileName;
  public string raceSceneName;
  public MonsterStats[] monsterData;

  public void LoadFile(string file)
  {
    JSONObject obj;

    TextAsset f = Resources.Load(file) as TextAsset;
    if (f)
    {
      Debug.Log("Opened local stats file");
      obj = JSONObject.Parse(f.text);
    } 
    else
    {
      Debug.Log("File not found: " + file);
      // A missing race file leaves every field as it was.
      return;
    }

    raceFileName = file;
    raceName = obj.GetString("RaceName");
    raceSceneName = obj.GetString("SceneName");

    JSONArray botRacer = obj.GetArray("BotRacers");
    raceRating = (int)obj.GetNumber("RaceRating");

    int botLength = botRacer.Length;

    monsterData = new MonsterStats[botLength];

    for (int j = 0; j < botLength; j++)
    {
      string botFile = botRacer[j].Str;

      TextAsset b = Resources.Load(botFile) as TextAsset;
      if (b)
      {
        Debug.Log("Opened: " + botFile);
      }
      else
      {
        Debug.Log("File not found: " + botFile);
        // A missing bot file leaves its slot null, so monsterData keeps one slot per listed bot
        // and callers must allow for empty entries.
        continue;
      }

      JSONObject objBot = JSONObject.Parse(b.text);
      monsterData[j] = new MonsterStats(objBot);
    }
  }
}
