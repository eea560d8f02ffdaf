/*
 * Replays recorded races by driving bots with saved inputs. RacePlaybackData turns one recorded
 * JSON object into setup values and an event list, and RacePlayback keeps one of these per ghost.
 * OnRaceInit copies each ghost's setup into the bot list by index, and OnRaceStart switches bots
 * to Playback control and links them to ghosts. OnRaceStart must come before FixedUpdate,
 * OnRaceStartMultiplier and OnRaceEnd, since those use the monster it assigns. The race hooks and
 * FixedUpdate do nothing while enablePlayback is false.
 */
using UnityEngine;
using System.Collections.Generic;
using System.IO;
using Boomlagoon.JSON;

public class RacePlaybackEventData
{
    public float time;
    public float speed;
    public float accuracy;
    public RaceRecorder.RaceEventType eventType;

    // Constructor
    public RacePlaybackEventData(float t, float spd, float acc, RaceRecorder.RaceEventType ret)
    {
        time = t;
        speed = spd;
        accuracy = acc;
        eventType = ret;
    }
}

/// <summary>
/// Its defaults stand in for fields that older records lack: bikeRating 1, a null decal and colour
/// name, and all-zero colours.
/// </summary>
public class RacePlaybackData
{
    public string monsterName = null;
    public string bikeName = null;
    public float maxRunSpeed = 0f;
    public float acceleration = 0f;
    public float bikeRating = 1f;

    public string bikeDecal = null;
    public string bikeColorName;
    public Color bikeColorR;
    public Color bikeColorG;
    public Color bikeColorB;

    public float startAccurancy = 0f;
    public float endTime = 0f;
    public List<RacePlaybackEventData> events = new List<RacePlaybackEventData>();
    /// <summary>
    /// Index of the last event fired. FixedUpdate starts its scan here so earlier events are not
    /// checked again; OnRaceStart resets it to 0.
    /// </summary>
    public int lasteventindex;

    public string userID;
    /// <summary>
    /// The bot assigned in OnRaceStart. While it is null, FixedUpdate and OnRaceStartMultiplier
    /// skip this entry.
    /// </summary>
    public MonsterMain monster;

    // Constructor

    public RacePlaybackData()
    {
    }

    /// <summary>
    /// Reads the keys written by RaceRecorder. The monster, bike, stats, start, finish and events
    /// keys are read without a presence check; the rating, decal and colour keys only when present.
    /// Each colour array must hold at least four numbers in r, g, b, a order.
    /// </summary>
    public void Initialize(string userid, JSONObject jsonData)
    {
        userID = userid;

        monsterName = jsonData.GetString("monstername");
        bikeName = jsonData.GetString("bikename");
        maxRunSpeed = (float)(jsonData.GetNumber("maxrunspeed"));
        acceleration = (float)(jsonData.GetNumber("acceleration"));
        //Backwards Compatible
        JSONValue bikeratedata = jsonData.GetValue("bikerating");
        if (bikeratedata != null)
        {
            bikeRating = (float)(bikeratedata.Number);
        }

        startAccurancy = (float)(jsonData.GetNumber("start"));
        endTime = (float)(jsonData.GetNumber("finish"));

        JSONValue beforeDecalData = jsonData.GetValue("bikedecal");
        if (beforeDecalData != null)
        {
            bikeDecal = beforeDecalData.Str;
        }
        JSONValue colorNameData = jsonData.GetValue("colorname");
        if (colorNameData != null)
        {
            bikeColorName = colorNameData.Str;
        }
        JSONValue colorRData = jsonData.GetValue("bikecolorr");
        if (colorRData != null)
        {
            bikeColorR.r = (float)(colorRData.Array[0].Number);
            bikeColorR.g = (float)(colorRData.Array[1].Number);
            bikeColorR.b = (float)(colorRData.Array[2].Number);
            bikeColorR.a = (float)(colorRData.Array[3].Number);
        }

        JSONValue colorGData = jsonData.GetValue("bikecolorg");
        if (colorGData != null)
        {
            bikeColorG.r = (float)(colorGData.Array[0].Number);
            bikeColorG.g = (float)(colorGData.Array[1].Number);
            bikeColorG.b = (float)(colorGData.Array[2].Number);
            bikeColorG.a = (float)(colorGData.Array[3].Number);
        }

        JSONValue colorBData = jsonData.GetValue("bikecolorb");
        if (colorBData != null)
        {
            bikeColorB.r = (float)(colorBData.Array[0].Number);
            bikeColorB.g = (float)(colorBData.Array[1].Number);
            bikeColorB.b = (float)(colorBData.Array[2].Number);
            bikeColorB.a = (float)(colorBData.Array[3].Number);
        }

        //Events
        JSONArray eventArray = jsonData.GetArray("events");
        // Cleared first, so calling Initialize again replaces the events instead of adding to
        // them.
        events.Clear();
        foreach (JSONValue eventValue in eventArray)
        {
            JSONObject eventJsonData = eventValue.Obj;
            JSONValue eventTime = eventJsonData.GetValue("t");
            JSONValue eventSpeed = eventJsonData.GetValue("spd");
            JSONValue eventAccuracy = eventJsonData.GetValue("acc");
            JSONValue eventID = eventJsonData.GetValue("id");

            // The id goes from number to int to RaceEventType, matching the enum position written
            // by RecordMonsterEvent; events keep their file order.
            events.Add(new RacePlaybackEventData((float)(eventTime.Number), (float)(eventSpeed.Number), (float)(eventAccuracy.Number), (RaceRecorder.RaceEventType)(int)(eventID.Number)));
        }
    }
}

public class RacePlayback : Singleton<RacePlayback> 
{
	public bool enablePlayback = false;
    public List<RacePlaybackData> playbackData = new List<RacePlaybackData>();

    public override void Awake()
    {
        base.Awake();

        if (enablePlayback == false) return;
    }

    /// <summary>
    /// Reads race.json from the working directory, which is the file RaceRecorder.SaveToDisc
    /// writes, adds it as user "ghost" and turns playback on. Playback is left as it was if parsing
    /// returns null. Each call adds another entry instead of replacing the last one.
    /// </summary>
    public void LoadFromDisc()
    {
        StreamReader stream = new StreamReader("race.json");

        if (stream != null)
        {
            JSONObject jsonData = JSONObject.Parse(stream.ReadToEnd());

            if (jsonData != null)
            {
                AddPlaybackData("ghost", jsonData);

                enablePlayback = true;
            }
        }
    }

    public void AddPlaybackData(string userid, JSONObject payload)
    {
        RacePlaybackData racePlaybackData = new RacePlaybackData();
        racePlaybackData.Initialize(userid, payload);

        playbackData.Add(racePlaybackData);
    }

    /// <summary>
    /// Also turns playback off, so the race hooks do nothing until new data is loaded.
    /// </summary>
    public void ClearPlaybackData()
    {
        playbackData.Clear();
        enablePlayback = false;
    }

    /// <summary>
    /// Returns the first racer still controlled as a Bot, or null if there is none.
    /// </summary>
    public MonsterMain FindBot()
    {
        for (int i = 0; i < RaceManager.Instance.racerList.Count; i++)
        {
            MonsterMain monster = RaceManager.Instance.racerList[i];

            if (monster.controllerType == MonsterMain.ControllerType.Bot)
            {
                return monster;
            }
        }

        return null;
    }

	/// <summary>
	/// Overwrites bot i's setup with ghost i's, so the bot list needs at least as many entries as
	/// playbackData. The rider material variation is cleared.
	/// </summary>
	public void OnRaceInit()
	{
        if (enablePlayback == false) return;

        for (int i = 0; i < playbackData.Count; i++)
        {
            RacePlaybackData racerData = playbackData[i];
            BotImporter.BotDataElement botElement = RaceManager.Instance.currentRaceSetupData.botList[i];

            botElement.Vehicle_Prefab = racerData.bikeName;
            botElement.Rider_Prefab = racerData.monsterName;
            botElement.Base_Speed = racerData.maxRunSpeed;
            botElement.Base_Acc = racerData.acceleration;
            botElement.Rider_Material_Variation = string.Empty;
            botElement.Bike_Decal = racerData.bikeDecal;
            botElement.colorName = racerData.bikeColorName;
        }
    }

	/// <summary>
	/// Each pass takes the first remaining bot and switches it to Playback, so the next FindBot
	/// call returns a different bot. If there are fewer bots than ghosts, the extra ghosts are not
	/// assigned a monster here.
	/// </summary>
	public void OnRaceStart() 
	{
        if (enablePlayback == false) return;

        for (int i = 0; i < playbackData.Count; i++)
		{
			RacePlaybackData racerData = playbackData[i];
            MonsterMain botMonster = FindBot();

            if (botMonster != null)
			{
                botMonster.controllerType = MonsterMain.ControllerType.Playback;

                racerData.monster = botMonster;
                racerData.monster.name += "_PLAYBACK";
				racerData.monster.UserID = racerData.userID;
                racerData.lasteventindex = 0;
            }
		}
	}

	/// <summary>
	/// Gives each ghost's result the recorded finish time in place of the time measured in this
	/// race.
	/// </summary>
	public void OnRaceEnd() 
	{
        if (enablePlayback == false) return;

        for (int i = 0; i < playbackData.Count; i++)
	    {
		    RacePlaybackData racerData = playbackData[i];

		    for (int j = 0; j < RaceManager.Instance.raceSessionStats.resultList.Count; j++)
		    {
			    RaceManager.RacerResult result = RaceManager.Instance.raceSessionStats.resultList[j];

			    if (result.monster == racerData.monster)
			    {
					result.finishtime = racerData.endTime;
			    }    
		    }
	    }
    }

	/// <summary>
	/// Applies the start accuracy recorded by RecordMonsterStart to each assigned ghost's movement.
	/// </summary>
	public void OnRaceStartMultiplier()
	{
        if (enablePlayback == false) return;

        for (int i = 0; i < playbackData.Count; i++)
		{
			RacePlaybackData racerData = playbackData[i];

            if (racerData.monster != null)
            {
                racerData.monster.monsterMovement.SetStartMultiplier(racerData.startAccurancy);
            }
		}
	}

    /// <summary>
    /// Each fixed step fires every remaining event whose time lies within half a fixed step of the
    /// race timer. For example, with fixedDeltaTime 0.02, an event at 3.00 fires while raceTimer is
    /// between 2.99 and 3.01. If the timer moves forward one fixed step per call, only one step can
    /// fall in that window.
    /// </summary>
    public void FixedUpdate()
    {
        if (enablePlayback == false) return;

        for (int i = 0; i < playbackData.Count; i++)
        {
            RacePlaybackData racerData = playbackData[i];

            if (racerData.monster != null)
            {
                // Inputs are cleared every fixed step, so the input set by a fired event lasts a
                // single step.
                racerData.monster.monsterInput.ResetInput();

                for (int r = racerData.lasteventindex; r < racerData.events.Count; r++)
                {
                    RacePlaybackEventData eventData = racerData.events[r];

                    float dt = Mathf.Abs(Singleton<RaceManager>.Instance.raceTimer - eventData.time);

                    if (dt < Time.fixedDeltaTime * 0.5f)
                    {
                        racerData.lasteventindex = r;

                        switch (eventData.eventType)
                        {
                            case RaceRecorder.RaceEventType.Jump:
                                // The jump is forced to the recorded accuracy and speed before the
                                // action input triggers it.
                                racerData.monster.monsterModifiers.SetNextJumpOverride(eventData.accuracy, eventData.speed);

                                racerData.monster.monsterInput.inputActionDownFixed = true;
                                break;
                            case RaceRecorder.RaceEventType.Boost:
                                racerData.monster.monsterMovement.boost.FullyCharge();

                                racerData.monster.monsterInput.inputBoost = true;
                                break;
                            case RaceRecorder.RaceEventType.Stunt:
                                // Stunt replays only the action input; its recorded accuracy and
                                // speed are not used.
                                racerData.monster.monsterInput.inputActionDownFixed = true;
                                break;
                        }
                    }
                }
            }
        }
    }
}
