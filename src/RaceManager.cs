/*
 * Runs one race at a time as a state machine over RaceState, ticked from FixedUpdate. While
 * Inactive, setting trackActive makes UpdateInactive call StartRace, which resets the old race,
 * spawns the player and bots, finds the start and finish markers and enters Intro; the per-state
 * Update methods then move through WaitingToStart, Countdown, Race, FinishLine and Outro.
 * Finishers and scored player actions go into the shared raceSessionStats, which later feeds
 * rewards, achievements, analytics and profile callbacks. FinalizeRace consumes those stats before
 * switching back to Inactive, because entering Inactive resets them. Friend challenges plug in
 * through asynchronous leaderboard callbacks and race playback data.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;
using Boomlagoon.JSON;
using OBRIFEN;

/// <summary>
/// Reached elsewhere as Singleton&lt;RaceManager&gt;.Instance. Race logic and audio advance in
/// FixedUpdate, while Update only samples frame rate and reapplies tunable settings.
/// </summary>
public class RaceManager : Singleton<RaceManager>
{
	public class Scoring
	{
		public  AnimationCurve jumpScoringCurve;
		public  AnimationCurve stuntScoringCurve;
		public  AnimationCurve stuntComboCurve;
	}

	/// <summary>
	/// One finisher's entry in the standings, created by OnRacerReachFinish when a racer first
	/// crosses the line, whether the crossing is real or faked.
	/// </summary>
	public class RacerResult
	{
		public RacerResult(int pos, float time, bool crash, MonsterMain mm)
		{
			position = pos;
			finishtime = time;
			crashed = crash;
			monster = mm;
		}
		/// <summary>
		/// Zero-based arrival order, so 0 is first place; the only constructor overwrites the -1
		/// default.
		/// </summary>
		public int				position				= -1;
		public  float			finishtime;
		public  bool			crashed;
		public  MonsterMain		monster;
	}

	/// <summary>
	/// Per-race tally of the player's scores, counters and rewards plus the finishing order of
	/// every racer. ResetRace clears it at the start of each race, and SetRewards, LogRaceStats and
	/// the profile callbacks read it at the end.
	/// </summary>
	public class RaceSessionStats
	{
		public string 			raceName;
		public 	bool			playerquit;
		public  float			playerTime;
		public  int				playerPos;
		public  float			playerMoveDistance;
		public  int				playerJumpScore;
		public  int				playerChallengeLoopScore;
		public  int				playerStuntScore;
		public  int				playerFailableStuntScore;
		public  int				playerStartScore;
		public  int				stuntWin;
		public  int				stuntFail;
		/// <summary>
		/// Running sum of stunt accuracies rather than an average; the count of successes is kept
		/// in stuntWin.
		/// </summary>
		public  float			stuntPerfection;
		public  int				playerChallengeLoopComplete;
		public  float			playerChallengeLoopPerfection;
		public  float			startPerfection;
		public  int				jumpsComplete;
		/// <summary>
		/// Sum of jump accuracies; LogRaceStats divides it by jumpsComplete to get the average.
		/// </summary>
		public  float			jumpPerfection;
		public  int 			rewardCashTrack;
		/// <summary>
		/// Built up with += in SetRewards, so it relies on Reset zeroing it before every race.
		/// </summary>
		public  int 			rewardCashTotal;
		public  int 			rewardCashPremium;
		public  int 			rewardXP;
		public  bool			hasCrashed;
		public List<RacerResult> resultList = new List<RacerResult>();

		public RaceSessionStats()
		{
		}

		/// <summary>
		/// Called from ResetRace so that the totals accumulated with += start from zero.
		/// </summary>
		public void Reset()
		{
			resultList.Clear();
			playerquit = false;
			playerTime = 0;
			playerPos = 0;
			playerMoveDistance = 0.0f;
			playerJumpScore = 0;
			playerStuntScore = 0;
			playerFailableStuntScore = 0;
			playerStartScore = 0;
			stuntWin = 0;
			stuntFail = 0;
			stuntPerfection = 0;
			startPerfection = 0;
			jumpsComplete = 0;
			jumpPerfection = 0;
			rewardCashTrack = 0;
			rewardCashTotal = 0;
			rewardCashPremium = 0;
			rewardXP = 0;
			hasCrashed = false;
		}

		/// <summary>
		/// Linear search for the first entry driven by the Player controller. It returns null until
		/// the player has a result, which only happens once they finish or FakeResults fills in the
		/// missing racers.
		/// </summary>
		public RacerResult GetPlayerRaceResult()
		{
			for (int i = 0; i < resultList.Count; ++i)
			{
				if (resultList[i].monster.controllerType == MonsterMain.ControllerType.Player)
				{
					return resultList[i];
				}
			}
		
			return null;
		}

		/// <summary>
		/// Same search for the Playback-controlled racer, which is the recorded run of a challenge
		/// opponent.
		/// </summary>
		public RacerResult GetChallengerRaceResult()
		{
			for (int i = 0; i < resultList.Count; ++i)
			{
				if (resultList[i].monster.controllerType == MonsterMain.ControllerType.Playback)
				{
					return resultList[i];
				}
			}
			
			return null;
		}
	}

	/// <summary>
	/// Everything needed to spawn a race. In normal play GameManager prepares it; in debug scenes
	/// SetupSpawnRacers builds it from Settings.current.
	/// </summary>
	public class RaceSetupData
	{
		public TrackImporter.Track				track;
		public string							   				playerMonsterName;
		public string							   				playerBikeName;
		public string							   				playerIcon;
		public int								   				playerCustomizationStyleBonus;
		public bool								   				predefinedBike;
		public string							   				predefinedBikeName;
		public bool								   				usingMechanicTuneUp;
		public bool								   				usingRMPTuneUp;
		public MonsterStats		  				   				playerStats;
		public VehicleCustomization				   				playerCustomization;
		public List<BotImporter.BotDataElement>    				botList = new List<BotImporter.BotDataElement>();
	}

	/// <summary>
	/// Holds the pool of interchangeable animated sequences for one race phase. Activate picks one
	/// of them at random and makes it activeSequence, which the state machine then polls through
	/// GetAnimationTime and isFinished.
	/// </summary>
	public class SequenceHandler<T> where T : RaceAnimatedSequenceScript
	{
		public  T			   				  activeSequence;
		public  List<T>		   				  sequenceList= new List<T>();		

		public SequenceHandler()
		{
		}

		public void Add(T seq)
		{
			sequenceList.Add(seq);
		}

		public void ClearAll()
		{
			sequenceList.Clear();
		}

		public void Activate()
		{
			// With an empty pool nothing is chosen, so activeSequence keeps whatever it held
			// before, which may be null.
			if (sequenceList.Count == 0)
			{
				return;
			}

			activeSequence = sequenceList[UnityEngine.Random.Range (0, sequenceList.Count-1)];
			activeSequence.Activate();
		}

		public void Deactivate()
		{
			// Uses Unity's object truth test, so a destroyed sequence counts as absent.
			if (activeSequence)
			{
				activeSequence.Deactivate();
			}
		}

		public void Update()
		{
		}

		public float GetAnimationTime()
		{
			// A -1 sentinel means no sequence is active. UpdateIntro and UpdateOutro only allow an
			// early skip when the time is above a small positive threshold, so -1 blocks the skip.
			if (activeSequence == null)
			{
				return -1;
			}

			return activeSequence.GetAnimationTime();
		}

		public bool isFinished()
		{
			// With no active sequence the phase counts as finished at once, so a scene without an
			// intro or outro passes straight through those states.
			if (activeSequence == null)
			{
				return true;
			}

			return activeSequence.isPlaying() == false;
		}
	}

	[System.Serializable]
	public class SpecialSceneSettings
	{
		public bool restartIfCrash;
		public bool normalEndScreen = true;
		public string endScreenTutorial = string.Empty;
	}

	public delegate void		 Callback();
	public delegate void		 OnRaceStateDelegate(RaceState newstate) ;

	/// <summary>
	/// Invoked at the very end of SetupRace, after racers are spawned and the camera controllers
	/// are created.
	/// </summary>
	public		Callback		 onRaceSetupCallback;
	/// <summary>
	/// Invoked first in SetupRace, before racerList is cleared and before anything is spawned.
	/// </summary>
	public		Callback		 onRacePreSetupCallback;
	/// <summary>
	/// Fired at the end of every SwitchState, after the entry hook has run and every live racer has
	/// been told about the new state.
	/// </summary>
	public		OnRaceStateDelegate	onRaceStateDelegate;

	public		bool			 cheatMode;

	/// <summary>
	/// Tunable settings group. Update passes it to GameSettings.Check with ApplySettings as the
	/// callback, which copies the multiplier into scoreToGoldRatio.
	/// </summary>
	private     OBRIFEN.GameSettings.SettingsGroup     settings              			 = new OBRIFEN.GameSettings.SettingsGroup("Race Manager Settings");
	private		OBRIFEN.GameSettings.Alias				sScoreToGoldMultiplier 			 = new OBRIFEN.GameSettings.Alias("Score To Gold Multiplier");
	
	public		float				  crashForceMultiplier				  = 5.0f; // effectless apparently
						
	/* FPS checking for analytics */
	public class FPSChecker
	{
		/// <summary>
		/// Holds the start timestamp while sampling, and End turns it into the elapsed seconds.
		/// </summary>
		private		float		 length;
		private		bool		 active;
		/// <summary>
		/// Stays at -1 until Start. After that it counts one frame per call to Update while the
		/// checker is active.
		/// </summary>
		private		float        frames                  = -1;
		public      float        lastMinFPS              = -1;
		public      float        lastAverageFPS          = -1;
		public      float        lastMaxFPS              = -1;

		public void		Start()
		{
			frames              = 0;
			lastMinFPS          = -1;
			lastAverageFPS      = -1;
			lastMaxFPS          = -1;
			length				= Time.time;
			active              = true;
		}

		public void		Update()
		{
			if (active)
			{
				frames += 1;
				// Instantaneous rate from the last frame's duration; a 0.016 s frame gives 62.5
				// fps.
				float curfps = 1.0f/Time.deltaTime;
				// The -1 sentinel makes the first sample set both the minimum and the maximum.
				if (curfps < lastMinFPS || lastMinFPS == -1)
				{
					lastMinFPS = curfps;
				}
				if (curfps > lastMaxFPS || lastMaxFPS == -1)
				{
					lastMaxFPS = curfps;
				}
			}
		}

		public void		End()
		{
			active				= false;
			length				= Time.time - length;
			// Average over the whole span: for example, 3600 frames over 60 seconds gives 60. The
			// span runs from OnStateRaceStart to FinalizeRace.
			lastAverageFPS      = (float)(frames/length);
		}

		public void		Log()
		{
			Debug.Log("length :" +	length + "av" + lastAverageFPS + "min" + lastMinFPS + "max" + lastMaxFPS);
		}
	}
	/*  end fps analytics */

	private		FPSChecker			 fpsChecker							   = new FPSChecker();

	[HideInInspector]
	public		RaceSessionStats     raceSessionStats                      = new RaceSessionStats();
												 
	public      float                    scoreToGoldRatio             		= 0.1f; // a 10% conversion ratio from scoreToGoldRatio to racewinnings

	[HideInInspector]
	public      float                    scoreAccuracyRoundTo100            = 0.995f;

	//-----------------------------------------------------------------------------------------
	// State machine manager
	//-----------------------------------------------------------------------------------------

	public enum RaceState
	{
		/// <summary>
		/// The order of these values matters: CanShowRaceHUD and the CanShow properties compare
		/// with &gt; and &lt;=, so WaitingToStart through FinishLine form one contiguous range.
		/// </summary>
		Inactive,
		Intro, 
		WaitingToStart,
		Countdown,
		Race,
		RacePlayerCrash,
		FinishLine,
		Outro,
		OutroDone
	};

	public			RaceState				raceState;
	public  int		debugView_raceState
	{
		get{ return (int)raceState; }
	}
	public  string  debugView_strRaceState
	{
		get { return raceState.ToString(); }
	}

	/// <summary>
	/// Parent object found by name in Start. SpawnMonster puts every racer under it, and
	/// DestroyRacers destroys all of its children.
	/// </summary>
	private GameObject						spawnedMonsters;
	
	public float                            countdownMax            = 4.2f;
	public float                            countdownCurrent;
	/// <summary>
	/// Countdown length in seconds. It is copied into countdownCurrent by SetupRace, ResetRace and
	/// OnStateCountdownStart, then counted down with game-scaled time.
	/// </summary>
	public float                            countdown               = 2.0f;
    /// <summary>
    /// Seconds a crashed player waits before the race is ended for them; a tap cuts the wait to
    /// zero.
    /// </summary>
    public float                            resetTimeout            = 6.5f;
	/// <summary>
	/// Reset only in SetupRace, so a single countdown covers the whole race.
	/// </summary>
	public float                            resetTimeoutCurrent;   
	/// <summary>
	/// Accumulates game-scaled time during Race and FinishLine, and becomes each racer's finish
	/// time when they cross the line.
	/// </summary>
	public float                            raceTimer;
	
	[HideInInspector]
	public List<MonsterMain>				racerList;
	[HideInInspector]
	private MonsterMain						playerRacerMain;

	[HideInInspector]
	public RaceAudio						commonRaceAudio;

	/// <summary>
	/// Intro and outro sequences register themselves through AddIntroSequence and AddOutroSequence.
	/// ClearSequence empties the pools in FinalizeRace, so they must register again before the next
	/// race.
	/// </summary>
	private SequenceHandler<MonsterIntroSequence>     introSequenceHandler          = new SequenceHandler<MonsterIntroSequence>();
	private SequenceHandler<MonsterOutroSequence>     outroSequenceHandler          = new SequenceHandler<MonsterOutroSequence>();
	private SequenceHandler<MonsterIntroSequence>     finishLineSequenceHandler          = new SequenceHandler<MonsterIntroSequence>();
	
	/// <summary>
	/// If nothing is assigned in the inspector, Start takes the one held by MenuMainScript.
	/// </summary>
	public RaceFinishResults                raceFinishResults;

	[HideInInspector]
	public RaceSetupData                    currentRaceSetupData;

	[HideInInspector]
	public Transform                        startLanePosition;

	[HideInInspector]
	public Transform                        endLanePosition;

	public		SpecialSceneSettings	    specialSceneSettings = new SpecialSceneSettings();

	[HideInInspector]
	public bool								trackActive = false;

	/// <summary>
	/// A value of 1 shows the tutorial finger while waiting to start and opens the start-timing
	/// tutorial when the countdown begins.
	/// </summary>
	public int                              tutorialLevel = 0;

	//--------------------------------------------
	// Challenge specific stuff, bit rushed
	//--------------------------------------------
	public  bool							challengeActive 			= false;
	public  string							challengerID 				= null;
	public  string							challengerFacebookID 		= null;
	public  string							challengeTier;
	public  string							challengeType;


	/// <summary>
	/// Scales seconds to an integer leaderboard score: 65.5 s becomes 65500000, and
	/// GetTimeFromLeaderboardValue divides by the same factor to reverse it.
	/// </summary>
	public const float TimeToLeaderboardValueConvert = 1000000.0f;

	public void AddIntroSequence(MonsterIntroSequence intro)
	{
		introSequenceHandler.Add(intro);
	}

	public void AddOutroSequence(MonsterOutroSequence outro)
	{
		outroSequenceHandler.Add(outro);
	}

	public MonsterMain GetPlayerRacer()
	{
		return playerRacerMain;
	}

	public long BuildLeaderboardValueFromTime(float time)
	{
		float result = time*TimeToLeaderboardValueConvert;
		// The cast to long truncates toward zero, dropping anything smaller than one unit.
		return (long)result;
	}

	public float GetTimeFromLeaderboardValue(long value)
	{
		float result = (float)value/TimeToLeaderboardValueConvert;
		return result;
	}

	/// <summary>
	/// Stores the challenge details and asks the leaderboard for the challenger's score. The
	/// category key is tier followed by type, the same key OnFriendChallengeLeaderboardResponse
	/// looks up when the answer arrives.
	/// </summary>
	public void ActivateChallenge(string challengerid, string challengerfbid, string tier, string type)
	{
		challengeActive			= true;
		challengerID			= challengerid;
		challengerFacebookID	= challengerfbid;
		challengeTier			= tier;
		challengeType			= type;
		string				category = challengeTier + challengeType;
		Singleton<RaceLeaderboard>.Instance.GetUserLeaderboardScore(category, challengerID, OnFriendChallengeLeaderboardResponse);
	}

	/// <summary>
	/// Asynchronous reply to ActivateChallenge. On success it finds the challenger's entry, chooses
	/// the first track listed for the tier and type, loads the entry payload as playback data,
	/// turns on playback and recording, and starts the track. Any miss along the way shows the
	/// failure box and drops the challenge.
	/// </summary>
	public void OnFriendChallengeLeaderboardResponse(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
	{
		bool success = false;
		if (erval == TELRONEXServerError.Value.OK)
		{
			LeaderboardData ld = null;
			Singleton<RaceLeaderboard>.Instance.leaderboardData.TryGetValue(challengeTier + challengeType, out ld);
			if (ld != null)
			{
				// Got leaderboard data. find the user and get score + payload.
				LeaderboardEntry entry = ld.FindEntry(challengerID);
				if (entry != null)
				{
					MonsterMenuTrackData.TrackTierGroup tierGroup = null;
					Singleton<GameManager>.Instance.trackData.tierDictionary.TryGetValue(challengeTier, out tierGroup);
					MonsterMenuTrackData.TrackList list = null;
					tierGroup.raceTypes.TryGetValue(challengeType, out list);
					Singleton<GameManager>.Instance.SetSelectedTrack(list.list[0]);
					Singleton<RacePlayback>.Instance.AddPlaybackData(challengerFacebookID, entry.payload);
					Singleton<RacePlayback>.Instance.enablePlayback = true;
					Singleton<RaceRecorder>.Instance.enableRecording = true;
					Singleton<GameManager>.Instance.StartTrack(true);
					success = true;
				}
			}
		}

		if (success == false)
		{
			// Failure.
			Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Facebook/loc_challenge_failed");
			Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
			// Only the active flag and the challenger id are reset here; tier and type keep their
			// values for the analytics line below.
			challengeActive			= false;
			challengerID			= null;
		}
		// Logged on both success and failure, with the outcome and the tier.
		Dictionary<string, string> dim = new Dictionary<string, string>();
		dim["Success"] = success.ToString();
		dim["Tier"] = challengeTier;
		MainAnalytics.Log("FriendChallengeAccept", dim);
	}

	/// <summary>
	/// Runs with success true when the race ends through the outro or the crash timeout, and with
	/// false from FinalizeRace. With false it only tears down playback, which is a no-op if the
	/// outcome was already handled, since challengeActive is cleared on the first call.
	/// </summary>
	public void DeactivateChallenge(bool success)
	{
		if (challengeActive)
		{
			challengeActive = false;
			Singleton<RacePlayback>.Instance.ClearPlaybackData();
			if (success)
			{
				RaceManager.RacerResult challengerResult = raceSessionStats.GetChallengerRaceResult();
				RaceManager.RacerResult playerResult = raceSessionStats.GetPlayerRaceResult();
				Singleton<GameManager>.Instance.friendChallengeMessageBox.openClose.Open();
				// Positions are zero-based arrival order, so the smaller number finished first;
				// player 0 and challenger 1 means the player won.
				bool playerWon = (playerResult.position < challengerResult.position);
				FBFriend friendData = Singleton<FBFriends>.Instance.FindFriendData(challengerFacebookID);
				if (friendData != null)
				{
					if (playerWon)
					{
						Singleton<GameManager>.Instance.friendChallengeMessageBox.ShowChallengeeWin(friendData.shortname);
					}
					else
					{
						// Assume a draw is a loss.
						Singleton<GameManager>.Instance.friendChallengeMessageBox.ShowChallengeeLoose(friendData.shortname);
					}
				}
				
				// Sends the result to the challenger as an app request whose JSON carries the
				// message version, whether the challenger won (the inverse of playerWon) and the
				// last played tier number.
				string[] receivers = {challengerFacebookID};
				JSONObject message = new JSONObject();
				message.Add("version", FBLetter.MessageVersion);
				message.Add("challengerwon", playerWon == false);
				message.Add("tier", Singleton<MonsterProfileManager>.Instance.activeProfile.gameProgression.lastPlayedTierNum);
				FB.AppRequest(
					"ChallengeResult",
					null,
					null,
					receivers,
					message.ToString(),
					MonsterUtility.Localize("Menus/loc_challenge_result"),
					FriendChallengeSentCallback
					);
			}
		}
	}

	public void FriendChallengeSentCallback(FBResult result)
	{
		Debug.Log("FriendChallengeSentCallback: " + result.ToString());
	}

	//--------------------------
	// Final Spawning Function
	//--------------------------

	private void SpawnMonster(Transform laneGroup, MonsterMain main, int index)
	{
		// Parenting under SpawnedMonsters is what lets DestroyRacers remove the racer later. Only
		// Bot-controlled racers get the NPC tag.
		main.transform.parent = spawnedMonsters.transform;
		if (main.controllerType == MonsterMain.ControllerType.Bot)
		{
			main.gameObject.tag = "NPC";
		}

		// First, move them to their respective lane. If there is no setting for it, keep at 0,0,0.
		int displaylaneindex = (index + 1);
		
		// Lane children are named from 1, so index 0 looks up "Lane1". With no lane group, or no
		// child of that name, the waypoint keeps its existing path.
		Transform lane = null;
		if (laneGroup != null)
		{
			lane = laneGroup.Find("Lane"+displaylaneindex);
		}
		
		if (lane != null)
		{
			MonsterWaypoint waypoint = main.gameObject.GetComponentInChildren <MonsterWaypoint>();
			waypoint.trackPath = lane;				
		}
		// laneIndex keeps the zero-based index even though the lane lookup used the one-based
		// name.
		main.laneIndex = index;
		main.monsterWaypoint.Initialize(main);

		// Bots are handed to the AI manager. Any other controller becomes the player reference in
		// both the UI manager and the AI manager, so the last such racer spawned wins.
		if (main.controllerType == MonsterMain.ControllerType.Bot)
		{
			Singleton<MonsterAIManager>.Instance.AddAI(main);
		}
		else
		{
			// Player controlled, keep track of these
			Singleton<UIManager>.Instance.playerMonsterMain = main;
			Singleton<MonsterAIManager>.Instance.player		= main;
		}
		AddRacer(main.gameObject);

		main.StatsLoaded = true;
		main.SpawnFinalize();
		// Appends a random number from 1000 to 9998, so racers built from the same data get
		// different object names.
		main.name = main.name + UnityEngine.Random.Range(1000,9999);
	}

	public void SetupSpawnRacers()
	{
		// Determine the kind of spawn, currentRaceSetupData contains all neccessary information.
		// One check is to see if we came from the main menu where GameManager is present.
		if (Singleton<GameManager>.Instance && (!Singleton<GameManager>.Instance.debugMode))
		{
			// In normal play GameManager exists and is not in debug mode, so the setup data
			// prepared by the menus is used as it is.
			currentRaceSetupData = Singleton<GameManager>.Instance.currentRaceSetupData;
		}
		else
		{
			// Debug path: builds fresh setup data from Settings.current. If that is null the data
			// stays empty, apart from the empty bot list.
			currentRaceSetupData = new RaceSetupData();
			if (Settings.current != null)
			{
				// Going to debug scene. thus, get player info from settings.
				currentRaceSetupData.playerMonsterName	 = Settings.current.playerRiderName;
				currentRaceSetupData.playerBikeName    = Settings.current.playerBikeName;
				currentRaceSetupData.playerIcon =  "IcoMonster01-1";
				
				// If its a vechile we know about, replace bike with actual metal. Otherwise, looks like a procedural creation test.
				if (Singleton<GameManager>.Instance.playerBikeData.bikeDictionary.ContainsKey(currentRaceSetupData.playerBikeName))
				{
					// A bike found in the bike table supplies base acceleration, boost and speed,
					// and the name used for building is swapped for its Vehicle_Model.
					var bike = Singleton<GameManager>.Instance.playerBikeData.bikeDictionary[currentRaceSetupData.playerBikeName];
					currentRaceSetupData.playerStats = new MonsterStats();
					currentRaceSetupData.playerStats.acceleration.value = (float)bike.Base_Acc;
					currentRaceSetupData.playerStats.boostChargeRate.value = (float)bike.Base_Boost;
					currentRaceSetupData.playerStats.maxRunSpeed.value = (float)bike.Base_Speed;
					currentRaceSetupData.playerBikeName = bike.Vehicle_Model;
				}

				currentRaceSetupData.playerCustomization = new VehicleCustomization();
				// Unlocks stunt indices 0 to maxStuntIndex-1; a maxStuntIndex of 3 gives stunts 0,
				// 1 and 2.
				for (int i = 0; i < Settings.current.maxStuntIndex; ++i)
				{
					currentRaceSetupData.playerCustomization.availableStuntList.Add(i);
				}
				// An unknown bike name gets default stats before upgrades are added.
				if (currentRaceSetupData.playerStats == null)
				{
					currentRaceSetupData.playerStats = new MonsterStats();
				}
				// Upgrade stats are added on top of the base values, or on top of defaults for an
				// unknown bike.
				currentRaceSetupData.playerStats.Add(Settings.current.GetPlayerUpgradeStats());

				if (Settings.current.botList != null && Settings.current.botList.Count > 0)
				{
					int botcount = Settings.current.botList.Count;
					for (int i = 0; i < botcount; ++i)
					{
						string botname = Settings.current.botList[i];
						BotImporter.BotDataElement bot = new BotImporter.BotDataElement(Singleton<GameManager>.Instance.botData.getBot(botname));
						currentRaceSetupData.botList.Add(bot);
					}
				}
			}			
		}

		// Playback is told about the race before any racer is built, and OnRaceStart follows once
		// all racers exist.
		Singleton<RacePlayback>.Instance.OnRaceInit();

		//--------------------------
		// spawning lane assignment
		//--------------------------
		Transform laneGroup = null;
		// Counts the player plus the bots and uses that count, capped at the number of lane
		// groups, to choose a layout from the first intro. For example, 4 racers with 3 groups
		// picks laneGroup[2]; with no intro registered, laneGroup stays null.
		int totalCount = 1;
		if (currentRaceSetupData.botList != null)
		{
			totalCount += currentRaceSetupData.botList.Count;
		}
		if (introSequenceHandler.sequenceList.Count > 0)
		{
			MonsterIntroSequence intro = introSequenceHandler.sequenceList[0];
			int laneCount = Math.Min(totalCount, intro.laneGroup.Length);
			laneGroup = intro.laneGroup[laneCount - 1];
		}
		int index = 0;
		
		// "Player" is the fallback identity when no logged-in user id is available.
		string facebookId = "Player";
		if (FB.IsInitialized && FB.IsLoggedIn && !String.IsNullOrEmpty(FB.UserId))
		{
			facebookId = FB.UserId;
		}
		MonsterMain mon =  Singleton<MonsterObjectBuilder>.Instance.BuildLoadMonster(currentRaceSetupData.playerMonsterName,
		                                                                             currentRaceSetupData.playerBikeName,
		                                                                             null,
		                                                                             facebookId, 
		                                                                             currentRaceSetupData.playerIcon, 
		                                                                             currentRaceSetupData.playerStats,
		                                                                             currentRaceSetupData.playerCustomization,
		                                                                             false);
		// The player always gets index 0, and therefore Lane1. Bots follow in list order, and a
		// null bot entry is logged and skipped without using up a lane index.
		SpawnMonster(laneGroup, mon, index);
		playerRacerMain = mon;
		++index;
		
		if (currentRaceSetupData.botList != null)
		{
			for (int i = 0; i < currentRaceSetupData.botList.Count; ++i)
			{
				if (currentRaceSetupData.botList[i] == null)
				{
					Debug.LogError("Bot data null! idx:" + i);
				}
				else
				{
					MonsterMain AI = Singleton<MonsterObjectBuilder>.Instance.BuildMonsterBot(currentRaceSetupData.botList[i]);
					// Bots copy the player's available stunts, so they can only perform stunts the
					// player has unlocked.
					AI.monsterStunt.SetAvailableStunts(mon.monsterStunt.GetAvailableStuntList());		

					SpawnMonster(laneGroup, AI, index);
					++index;
				}
			}
		}
		
		if (currentRaceSetupData.track != null)
		{
			// Set only when track data exists; otherwise raceName keeps its previous value, since
			// Reset does not clear it.
			raceSessionStats.raceName = currentRaceSetupData.track.Name_of_the_track;
		}


		Singleton<RacePlayback>.Instance.OnRaceStart();

		if (introSequenceHandler.sequenceList.Count > 0)
		{
			MonsterIntroSequence intro = introSequenceHandler.sequenceList[0];
			// Only the first registered intro gets its texts set, which matches the sequence used
			// for lane selection above.
			intro.SetTexts();
		}
	}
	
	/// <summary>
	/// Prepares a race after ResetRace: pre-setup callback, empty racer list, spawning, counters,
	/// cameras, then the setup callback.
	/// </summary>
	public void SetupRace()
	{
		if (onRacePreSetupCallback != null)
		{
			onRacePreSetupCallback();
		}
		racerList.Clear();
		playerRacerMain = null;
		try
		{
			SetupSpawnRacers();
		}
		catch (Exception e)
		{
			Debug.LogError("Setup racers failed!");
			Debug.LogException(e);
			// A spawning exception deactivates this GameObject, which stops its Update and
			// FixedUpdate and so freezes the state machine, but the rest of this method still
			// runs.
			gameObject.SetActive(false);
		}
		
		//-------------------------------
		// Setup counters used in Update
		//-------------------------------
        countdownCurrent = countdown;
		// Restored here so every race gets the full crash wait.
		resetTimeoutCurrent = resetTimeout;	
       
		//-------------------------------
		// Create Cameras
		//-------------------------------
		Singleton<MonsterCameraManager>.Instance.SetupCameraControllers();


		// Inform subscribers.
		if (onRaceSetupCallback != null)
		{
			onRaceSetupCallback();
		}
	}

	/// <summary>
	/// Records the player's time and place and works out their rewards. Places 0, 1 and 2 earn
	/// placement cash and only first place earns XP. The total then adds the style bonus and gold
	/// converted from four scores; for example, first-place cash 500, style 20 and a jump score of
	/// 250 at ratio 0.1 gives 500 + 20 + 25 = 545 before the other scores.
	/// </summary>
	public void SetRewards(float finishtime, int finishposition)
	{
		raceSessionStats.playerTime = finishtime;
		raceSessionStats.playerPos = finishposition;

		// Without track data only the time and place are stored, and no rewards are given.
		if (currentRaceSetupData.track != null)
		{
			if (raceSessionStats.playerPos == 0)
			{
				// First place
				raceSessionStats.rewardXP = (int)currentRaceSetupData.track.Experience_Win;
				raceSessionStats.rewardCashTrack = (int)currentRaceSetupData.track.Reward_First;
			}
			else if (raceSessionStats.playerPos == 1)
			{
				// Second
				raceSessionStats.rewardCashTrack = (int)currentRaceSetupData.track.Reward_Second;

			}
			else if (raceSessionStats.playerPos == 2)
			{
				// Third
				raceSessionStats.rewardCashTrack = (int)currentRaceSetupData.track.Reward_Third;
			}
			


			raceSessionStats.rewardCashTotal += raceSessionStats.rewardCashTrack;

			raceSessionStats.rewardCashTotal += currentRaceSetupData.playerCustomizationStyleBonus;
			raceSessionStats.rewardCashTotal += ScoreToGold(raceSessionStats.playerJumpScore);
			raceSessionStats.rewardCashTotal += ScoreToGold(raceSessionStats.playerStartScore);
			raceSessionStats.rewardCashTotal += ScoreToGold(raceSessionStats.playerFailableStuntScore);
			raceSessionStats.rewardCashTotal += ScoreToGold(raceSessionStats.playerStuntScore);
		}
	}

	/// <summary>
	/// Rounds up, so any positive score earns at least 1 gold: 85 × 0.1 = 8.5 gives 9, 1 × 0.1
	/// gives 1, and 0 gives 0.
	/// </summary>
	public int ScoreToGold(float score)
	{
		return Mathf.CeilToInt(score * scoreToGoldRatio);
	}


	//----------------------------
	// Misc stuff
	//----------------------------

	public void Initialize(GameManager gm)
	{
	}

	/// <summary>
	/// Receives the result of the face-cam microphone permission request made in Start and only
	/// logs it.
	/// </summary>
	private void CheckForRecordingPermission(bool granted)
	{
		if( granted )
		{
			Debug.Log( "Microphone access was granted" );
		}
		else
		{
			Debug.Log( "Microphone access was DENIED" );
		}
	}
	
	/// <summary>
	/// Puts the manager at the origin, finds the spawn parent, creates racerList and asks for
	/// face-cam recording permission. Everything that clears or fills racerList depends on this
	/// having run.
	/// </summary>
	void Start()
	{
		gameObject.transform.position	= Vector3.zero;
		
		spawnedMonsters                 = GameObject.Find("SpawnedMonsters");
		racerList                       = new List<MonsterMain> ();

		if (raceFinishResults ==  null)
		{
			raceFinishResults = Singleton<MenuMainScript>.Instance.raceFinishResults;
		}

		Everyplay.FaceCamRecordingPermission += CheckForRecordingPermission;
		Everyplay.FaceCamRequestRecordingPermission();
	}		

	public void AddRacer(GameObject racer)
	{
		// Searches children, so the MonsterMain can sit below the root that was passed in.
		MonsterMain monsterscript = racer.GetComponentInChildren<MonsterMain>();
		racerList.Add(monsterscript);
	}

	//--------------------------------
	// Racer handling, Spawning etc
	//--------------------------------
	public void DestroyRacers()
	{
		// Each racer's Cleanup runs first, then every child of SpawnedMonsters is destroyed. Unity
		// defers Destroy to the end of the frame, so childCount stays stable during the loop.
		for (int i = 0; i < racerList.Count; ++i)
		{	
			racerList[i].Cleanup();
		}
	
		// Get rid of everything in SpawnedMonster greenhouse
		if (spawnedMonsters)
		{
			for (int i = 0; i < spawnedMonsters.transform.childCount; ++i)
			{
				Destroy(spawnedMonsters.transform.GetChild(i).gameObject);
			}
		}
		racerList.Clear();
	}

	/// <summary>
	/// Remembers the current scene name for reloading, shows the loading screen and loads the
	/// loader scene; it does nothing without a GameManager.
	/// </summary>
	public void ReloadSelectedTrackLayers()
	{
		if (Singleton<GameManager>.Instance)
		{
			Singleton<GameManager>.Instance.debugReloadLevelScene = Application.loadedLevelName;
			Singleton<MenuMainScript>.Instance.ActivateLoadingScreen();
			Application.LoadLevel("LoadLevelScene");
		}
	}

	public void ReturnToMainMenu()
	{
		// Takes effect whenever a GameManager exists: it switches off the race cameras and hands
		// control back through RaceOver.
		if (Singleton<GameManager>.Instance || (Singleton<GameManager>.Instance && (!Singleton<GameManager>.Instance.debugMode)))
		{
			Singleton<MonsterCameraManager>.Instance.DeactivateAll();
			Singleton<GameManager>.Instance.RaceOver();
		}
	}
	
	/// <summary>
	/// Runs after spawning so the track UI can rely on the start and end markers found here.
	/// </summary>
	public void InitializeRace()
	{
		FindStartEndTrack();
		if (Singleton<MonsterTrackUIManager>.Instance)
		{
			Singleton<MonsterTrackUIManager>.Instance.InitializeTrack();
		}
	}

	/// <summary>
	/// For each kind of sequence, the last active object found wins, because the loops do not
	/// break. If none is active, the fields keep their previous values, and endLanePosition is what
	/// the fake-finish estimate measures to.
	/// </summary>
	public void FindStartEndTrack()
	{
		MonsterIntroSequence[]           introSequenceList = FindObjectsOfType(typeof(MonsterIntroSequence)) as MonsterIntroSequence[];
		MonsterFinishLineSequence[]      finishSequenceList = FindObjectsOfType(typeof(MonsterFinishLineSequence)) as MonsterFinishLineSequence[];
		
		// Try to find first intro::
		for (int i = 0; i < introSequenceList.Length; ++i)
		{
			GameObject introObject = introSequenceList[i].gameObject;
			if (introObject.activeInHierarchy)
			{
				startLanePosition = introObject.transform;
			}
		}
		
		// Find the finish line position.
		for (int i = 0; i < finishSequenceList.Length; ++i)
		{
			GameObject finishObject = finishSequenceList[i].gameObject;
			if (finishObject.activeInHierarchy)
			{
				endLanePosition = finishObject.transform;
			}
		}
	}
	
	/// <summary>
	/// Clears everything left by the previous race: destroys racers, resets stats, stops the intro
	/// and outro, resets the countdown and timer, and turns off the cameras. When starting a race
	/// it also switches the menu to in-game, and in both cases it resets the UI.
	/// </summary>
	public void ResetRace(bool startingrace)
	{
		DestroyRacers();
		raceSessionStats.Reset();
		
		introSequenceHandler.Deactivate();
		outroSequenceHandler.Deactivate();

		countdownCurrent = countdown;
		raceTimer		     = 0.0f;
		
		Singleton<MonsterCameraManager>.Instance.DeactivateAll();
		
		//----------------------
		// Adjust GUI
		//----------------------
	 
		if (Singleton<MenuMainScript>.Instance && startingrace)
		{
			Singleton<MenuMainScript>.Instance.SwitchState(MenuMainScript.MenuState.InGame);
		}

		if (Singleton<UIManager>.Instance)
		{		
			Singleton<UIManager>.Instance.Reset(startingrace);
		}
	}

	/// <summary>
	/// A camera area whose time-scale curve starts below 0.5 counts as slow motion; it starts the
	/// slow-down voice and pitch curves at pitch 1, unless the voice is already playing.
	/// </summary>
	public void OnActivateCameraArea(MonsterCameraArea mca)
	{
		// Slow down audio.       
		if (mca.activateTimeScaleCurve.GetStartCurveValue() < 0.5f)
		{
			if (commonRaceAudio.timeSlowDownVoice && !commonRaceAudio.timeSlowDownVoice.IsPlaying())
			{
				commonRaceAudio.timeSlowDownVoice.Pitch = 1.0f;
				commonRaceAudio.timeSlowDownVoice.Play();
				commonRaceAudio.timeSlowDownVoicePitchCurve.Activate();
				commonRaceAudio.musicSlowMoPitchCurve.target.Pitch = 1.0f;
				commonRaceAudio.musicSlowMoPitchCurve.Activate();
			}
		}
		
		// Remote score overlay, player will sync to music
		if (Singleton<UIManager>.Instance && Singleton<UIManager>.Instance.accuracyDisplay)
		{
			// Hides the accuracy overlay for the length of the camera area.
			Singleton<UIManager>.Instance.accuracyDisplay.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Undoes OnActivateCameraArea: stops the voice and its pitch curve, and if music is playing,
	/// deactivates its curve, resets its pitch and stops it.
	/// </summary>
	public void OnDeactivateCameraArea(MonsterCameraArea mca)
	{
		if (commonRaceAudio.timeSlowDownVoice && commonRaceAudio.timeSlowDownVoice.IsPlaying())
		{
			commonRaceAudio.timeSlowDownVoice.Stop(true);
			commonRaceAudio.timeSlowDownVoicePitchCurve.Deactivate();
		}
		if (commonRaceAudio.musicSlowMoPitchCurve.target && commonRaceAudio.musicSlowMoPitchCurve.target.IsPlaying())
		{
			commonRaceAudio.musicSlowMoPitchCurve.Deactivate();
			// Reset pitch because audio system rewind seems to not update pitch.
			commonRaceAudio.musicSlowMoPitchCurve.target.Pitch = 1.0f;
			MonsterAudioManager.StopMusic();
		}
	}
	
	public void OnRacerFinishSequenceStart(MonsterMain mm)
	{
		// Hide the pause menu.
		if (Singleton<UIManager>.Instance.pauseScreen) 
		{ 
			Singleton<UIManager>.Instance.pauseScreen.HidePauseButton(); 
		}
		// The finish sequence starting is what moves the race into FinishLine, and its end moves
		// it into Outro below.
		SwitchState(RaceState.FinishLine);
	}
	
	public void OnRacerFinishSequenceDone(MonsterMain mm)
	{
		SwitchState(RaceState.Outro);
	}
	
    /// <summary>
    /// Enters a racer into the standings exactly once. Their place is the number of racers already
    /// recorded, and their time is raceTimer or, for a fake finish, an estimate. A real player
    /// finish also records the run and may upload it to the leaderboard, and a player who has not
    /// crashed receives rewards.
    /// </summary>
    public void OnRacerReachFinish (MonsterMain racer, bool fakefinish)
    {
		MonsterMain findRacer = null;
		for (int i = 0; i < raceSessionStats.resultList.Count; ++i)
		{
			if (raceSessionStats.resultList[i].monster == racer)
			{
				findRacer = raceSessionStats.resultList[i].monster;
				break;
			}
		}
		// A repeat call for a racer already in the list, or a null racer, changes nothing.
		if (findRacer != null || racer == null)
		{	// Got it already registered
			return;
		}
		
		if (Singleton<GameManager>.Instance.monsterGameCallbackScript)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnRacerReachFinish(racer);
		}

		// The crowd only cheers for a real player finish at close to normal game speed, above 0.9.
		if (commonRaceAudio.AudCrowdCheer != null && !fakefinish && racer.controllerType == MonsterMain.ControllerType.Player && AdvancedTime.scaleGame1 > 0.9f)
		{
			commonRaceAudio.AudCrowdCheer.Play();
		}
		
		int currentRaceMonstersFinished = raceSessionStats.resultList.Count;
		// Log racer at standings
		float time = raceTimer;
		
		if (racer.controllerType == MonsterMain.ControllerType.Player)
		{
			Singleton<RaceRecorder>.Instance.RecordMonsterFinish(time);
		
			// Leaderboard uploads need a grindable track, a player who is not crashed and a real
			// finish. Friend-type tracks add a callback that checks for the top-spot achievement.
			if (currentRaceSetupData.track != null && currentRaceSetupData.track.Grindable && racer.monsterState != MonsterMain.MonsterState.RaceCrashed && !fakefinish)
			{
				// Upload score to leaderboard.
				string category = currentRaceSetupData.track.Tier + currentRaceSetupData.track.Type;
				if (currentRaceSetupData.track.Type == "Friend")
				{
					Singleton<RaceLeaderboard>.Instance.UploadScore(category, BuildLeaderboardValueFromTime(time), Singleton<RaceRecorder>.Instance.jsonData, OnFriendChallengeScoreUpload);
				}
				else
				{
					Singleton<RaceLeaderboard>.Instance.UploadScore(category, BuildLeaderboardValueFromTime(time), Singleton<RaceRecorder>.Instance.jsonData);
				}
			}
		}
		
		// If its a fake. Try and estimate how long it would take the to finish from where they are now instead of returning raceTimer (instant finish).
		if (fakefinish)
		{
			// Estimates the remaining time from the distance along z only, since x and y are
			// zeroed, divided by top speed. For example, 120 units at speed 30 adds 4 s to
			// raceTimer.
			float botavgspeed = racer.monsterStats.combinedStats.maxRunSpeed.value ; //time to finish
			Vector3 endpos = endLanePosition.position;
			endpos.y = 0;
			endpos.x = 0;
			Vector3 racerpos = racer.transform.position;
			racerpos.y = 0;
			racerpos.x = 0;
			float dist = Vector3.Distance(racerpos, endpos);
			float spendtime = dist/botavgspeed;
			time += spendtime;
			
			// Actually though, if its a fake make up the time!!
			if (raceSessionStats.resultList.Count > 0 && time <= raceSessionStats.resultList.Last().finishtime)
			{	// Last racer crossed finish -reappears to have better time...
				time = raceSessionStats.resultList.Last().finishtime + 0.1f;
			}
		}
		
		raceSessionStats.resultList.Add(new RacerResult(currentRaceMonstersFinished, time, racer.monsterState == MonsterMain.MonsterState.RaceCrashed, racer));
		
		// The racer is told its place only after its entry is stored.
		racer.OnFinishLineReached(currentRaceMonstersFinished);
		
		if (racer.controllerType == MonsterMain.ControllerType.Player &&  racer.monsterState != MonsterMain.MonsterState.RaceCrashed)
		{
            SetRewards(time, currentRaceMonstersFinished);
		}
    }

	/// <summary>
	/// After a successful Friend-category upload, asks for the top 5 of the last played tier's
	/// Friend board.
	/// </summary>
	private void OnFriendChallengeScoreUpload(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
	{
		if (erval == TELRONEXServerError.Value.OK)
		{
			// Ask for leaderboards to see if player gets achievment
			string category = Singleton<MonsterProfileManager>.Instance.activeProfile.gameProgression.lastPlayedTier + "Friend";
			Singleton<RaceLeaderboard>.Instance.GetLeaderboardData(category, 5, OnGetFriendChallengeLeaderboardData);

		}
	}

	/// <summary>
	/// Unlocks a tier-specific achievement when the board has at least five entries and the
	/// player's id is at the top. Tier numbers 1, 2 and 3 each map to one achievement, and other
	/// tiers get none.
	/// </summary>
	private void OnGetFriendChallengeLeaderboardData(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
	{
		if (erval == TELRONEXServerError.Value.OK)
		{
			string category = Singleton<MonsterProfileManager>.Instance.activeProfile.gameProgression.lastPlayedTier + "Friend";
			LeaderboardData ld = null;
			if (Singleton<RaceLeaderboard>.Instance.leaderboardData.TryGetValue(category, out ld) && ld.data.Count >= 5)
			{
				LeaderboardEntry numberOne = ld.data[0];
				if (numberOne.facebookID == FB.UserId)
				{
					// The player has the best race in their category!
					if (Singleton<MonsterProfileManager>.Instance.activeProfile.gameProgression.lastPlayedTierNum == 1)
					{
						Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_BeTheBest");
					}
					else if (Singleton<MonsterProfileManager>.Instance.activeProfile.gameProgression.lastPlayedTierNum == 2)
					{
						Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_BetterThan");
					}
					else if (Singleton<MonsterProfileManager>.Instance.activeProfile.gameProgression.lastPlayedTierNum == 3)
					{
						Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_Bestest");
					}
				}
			}
		}
	}
	
	/// <summary>
	/// A player crash sets hasCrashed, which DisplayFinishScore, WillRestartTakeFuel and the race
	/// analytics read later.
	/// </summary>
	public void OnRacerCrash(MonsterMain racer)
	{
		if (Singleton<GameManager>.Instance.monsterGameCallbackScript)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnRacerCrash(racer);
		}
		if (racer.controllerType == MonsterMain.ControllerType.Player)
		{
			raceSessionStats.hasCrashed = true;
		}
	}	
	
	/// <summary>
	/// Only the player's missed jumps trigger the fail music, but the game callback hears about
	/// every racer.
	/// </summary>
	public void OnRacerMissJump(MonsterMain racer)
	{
		if (racer && racer.controllerType == MonsterMain.ControllerType.Player)
		{
			commonRaceAudio.musicFail.Activate();
		}

		if (Singleton<GameManager>.Instance.monsterGameCallbackScript)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnRacerMissJump(racer);
		}
	}

	/// <summary>
	/// The in-air music fades in at jump start and fades out at jump end, for the player only.
	/// </summary>
	public void OnRacerJumpFinished(MonsterMain racer)
	{
		if (racer && racer.controllerType == MonsterMain.ControllerType.Player)
		{
			commonRaceAudio.musicInAir.ActivateFadeOut();
		}

		if (Singleton<GameManager>.Instance.monsterGameCallbackScript)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnRacerJumpFinished(racer);
		}
	}

	public void OnRacerJumpInit(MonsterMain racer)
	{
		if (racer && racer.controllerType == MonsterMain.ControllerType.Player)
		{
			commonRaceAudio.musicInAir.ActivateFadeIn();
		}
	}
	
	/// <summary>
	/// The RaceDone check stops the normal end screen from being entered twice, since both the
	/// crash timeout and the outro call this. Otherwise it shows a failure tutorial after a crash
	/// when restartIfCrash is set, or the configured end tutorial, and then stops any video or
	/// face-cam recording.
	/// </summary>
	public void DisplayFinishScore()
	{
		if (Singleton<MenuMainScript>.Instance && Singleton<MenuMainScript>.Instance.menuState != MenuMainScript.MenuState.RaceDone)
		{
			if (specialSceneSettings.normalEndScreen)
			{
				Singleton<MenuMainScript>.Instance.SwitchState(MenuMainScript.MenuState.RaceDone);
			}
			else if (specialSceneSettings.restartIfCrash && raceSessionStats.hasCrashed)
			{
				TutorialManager.ActivateTutorial("TWFail");
			}
			else
			{
				if (specialSceneSettings.endScreenTutorial == "TWFirstRaceCompl")
					Singleton<AddsManager>.Instance.ShowAddForce("TutorialRaceFinished");
				
				TutorialManager.ActivateTutorial(specialSceneSettings.endScreenTutorial);
			}
			
			if(Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
			
			if(Everyplay.FaceCamIsSessionRunning())
			{
				Everyplay.FaceCamStopSession();
			}

		}
	}

	public string GetFormattedTime(float t)
	{
		// Formats minutes, seconds and milliseconds: 75.4321 s gives "01:15:432". Hours are
		// dropped, so 3725 s gives "02:05:000".
		TimeSpan	time	= TimeSpan.FromSeconds(t);

		//Level with TWO argument
		string		str		= string.Format("{0:D2}:{1:D2}:{2:D3}", time.Minutes, time.Seconds, time.Milliseconds);

		return str;
	}
	
	/// <summary>
	/// Sets the state, runs that state's entry hook (RacePlayerCrash and OutroDone have none),
	/// notifies each live racer and then the delegate. For Inactive, the hook's ResetRace empties
	/// racerList first, so no racer sees that state.
	/// </summary>
	public void SwitchState(RaceState newstate)
	{
		raceState = newstate;
		
		if (raceState == RaceState.Intro)
		{
			OnStateIntroStart();
		}
		else if (raceState == RaceState.WaitingToStart)
		{
			OnStateWaitingToStartStart();
		}
		else if (raceState == RaceState.Countdown)
		{
			OnStateCountdownStart();
		}
		else if (raceState == RaceState.Race)
		{
			OnStateRaceStart();
		}
		else if (raceState == RaceState.FinishLine)
		{
			OnStateFinishLineStart();
		}
		else if (raceState == RaceState.Outro)
		{
			OnStateOutroStart();
		}
		else if (raceState == RaceState.Inactive)
		{
			OnStateInactiveStart();
		}
		
		for (int i = 0; i < racerList.Count; ++i)
		{
			MonsterMain racer = racerList[i];
			if (racer)
			{
				racer.OnRaceState(raceState);
			}
		}
		
		if (onRaceStateDelegate != null)
		{
			onRaceStateDelegate(newstate);
		}
	}
	
	private void OnStateIntroStart()
	{
		// Chooses a random intro and restarts the tap-to-start label animation from its beginning.
		introSequenceHandler.Activate();

		Singleton<UIManager>.Instance.tapToStartTextLabel.GetComponent<UITweener>().ResetToBeginning();
		Singleton<UIManager>.Instance.tapToStartTextLabel.gameObject.SetActive(true);

		// Notify game callback
		if (Singleton<GameManager>.Instance.monsterGameCallbackScript)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnStateIntroStart();
		}
	}

	/// <summary>
	/// Cycles from 0 to 2.5 s in UpdateWaitingToStart while the tutorial finger is shown.
	/// </summary>
	public float fingerTime; 
	
	private void OnStateWaitingToStartStart()
	{
		// A new clock-seeded generator is created each time the race waits to start, and is
		// exposed as rnd.
		rnd = new System.Random();
		if (tutorialLevel == 1)  Singleton<UIManager>.Instance.tutorialFinger.gameObject.SetActive(true);
	}

	public System.Random rnd;
	
	/// <summary>
	/// Releases the start boards of the active intro, hides the tutorial finger, resets the
	/// countdown and starts the race music at normal pitch.
	/// </summary>
	private void OnStateCountdownStart()
	{
		if (introSequenceHandler.activeSequence)
		{
			introSequenceHandler.activeSequence.ReleaseBoards();
		}
		Singleton<UIManager>.Instance.tutorialFinger.gameObject.SetActive(false);

		countdownCurrent = countdown;

		// Start the music.
		if (commonRaceAudio.MusicRaceStart != null)
		{
			commonRaceAudio.MusicRaceStart.Pitch = 1.0f;
			MonsterAudioManager.PlayMusic(commonRaceAudio.MusicRaceStart, true);
		}

		// Notify game callback
		if (Singleton<GameManager>.Instance.monsterGameCallbackScript)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnStateCountdownStart();
		}
	}
	
	private void OnStateRaceStart()
	{
		// Clear finish results
		if (raceFinishResults)
		{
			raceFinishResults.ResetResults();
		}

		// Notify game callback
		if (Singleton<GameManager>.Instance.monsterGameCallbackScript)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnStateRaceStart();
		}
		// FPS sampling starts here, so the logged figures cover the time from race start to
		// FinalizeRace.
		fpsChecker.Start();
	}

	/// <summary>
	/// Completes the standings when the race ends before everyone has crossed the line. Every racer
	/// that has not crashed is set to RaceFinished, and those without a result are entered as fake
	/// finishes, ordered by how far along z they are. For example, bots at z 900 and 850 take the
	/// next two places in that order.
	/// </summary>
	private void FakeResults()
	{
		//We know the player finish (most of the time).
		//Collect everyone else.
		List<MonsterMain> miss = new List<MonsterMain>();
		for (int i = 0; i < racerList.Count; ++i)
		{
			MonsterMain	racer = racerList[i];
			int	racerindex = -1;
			for (int a = 0; a < raceSessionStats.resultList.Count; ++a)
			{
				if (raceSessionStats.resultList[a].monster == racer)
				{
					racerindex = a;
					break;
				}
			}
			if (racerindex < 0)
			{
				miss.Add(racer);
			}
			// If the race ends on time, don't show the crash
			if (racer.monsterState != MonsterMain.MonsterState.RaceCrashed)
				racer.SetMonsterState(MonsterMain.MonsterState.RaceFinished);
		}
		// We want to fake there result, so when they go to finish they are far ahead of the others
		miss = miss.OrderByDescending (ms => ms.transform.position.z).ToList();
		for (int i = 0; i < miss.Count; ++i)
		{
			OnRacerReachFinish(miss[i], true);
		}

		// Also calculate race time.
		Singleton<RacePlayback>.Instance.OnRaceEnd();
	}

	/// <summary>
	/// Awards margin achievements by comparing the first two finish times. The player winning by 2
	/// s or more earns one, and a gap of 0.02 s or less earns another when the player is first or a
	/// third when the player is second. For example, 60.000 against 60.015 is a 0.015 s gap.
	/// </summary>
	private void HandleAfterRaceAchievements()
	{
		// Skipped in tutorial mode and in races with no bots.
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive)
		{	// skip if tutorial.
			return;
		}
		if (currentRaceSetupData.botList.Count == 0)
		{	// skip challenge race
			return;
		}

		RacerResult playerresult = raceSessionStats.GetPlayerRaceResult();
		RacerResult firstplacePlayer = raceSessionStats.resultList[0];
		RacerResult secondplacePlayer = raceSessionStats.resultList[1];
		float diffsecondfirst = secondplacePlayer.finishtime - firstplacePlayer.finishtime;
		float smocktime = 0.02f;
		
		if (playerresult.position == 0)
		{	// If the player is first. Check for longest lead
			// Go with lead distance
			if (diffsecondfirst >= 2.0f)
			{	// bounds make this mostly 0.0.x to 1.0
				// awarding if more than 2 seconds ahead over second place.
				Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_SeeDust");
			}

			if (diffsecondfirst <= smocktime)
			{	// Close to the end of the race or a long time. ehh
				Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_PhotoFinish");
			}
		}
		else if (playerresult.position == 1)
		{	// "Snooze you lose". Player lost first place by a hair.
			if (diffsecondfirst <= smocktime)
			{
				Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_Snooze");
			}
		}
	}
	
	private void OnStateOutroStart()
	{
		// FakeResults must run first so that resultList holds every racer before the achievements
		// read the first two places.
		FakeResults();
		HandleAfterRaceAchievements();

		outroSequenceHandler.Activate();

		MonsterAudioManager.StopMusic();

		if (commonRaceAudio.MusicSting)
		{
			commonRaceAudio.MusicSting.Pitch = 1.0f;
			MonsterAudioManager.PlayMusic(commonRaceAudio.MusicSting, true);
		}
		
		// Deactivate all racers
		for (int i = 0; i < racerList.Count; ++i)
		{
			// Every racer except the player is switched off for the outro.
			if (racerList[i].gameObject == playerRacerMain.gameObject)
			{
				continue;
			}
			racerList[i].gameObject.SetActive(false);
		}	
		
		// Notify game callback
		if (Singleton<GameManager>.Instance.monsterGameCallbackScript)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnStateOutroStart();
		}
	}
	
	private void OnStateFinishLineStart()
	{
		// Notify game callback
		if (Singleton<GameManager>.Instance.monsterGameCallbackScript)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnStateFinishLineStart();
		}
	}
	
	/// <summary>
	/// Entering Inactive calls ResetRace, which destroys the racers and clears the stats, so
	/// anything that needs them has to read them before SwitchState(Inactive).
	/// </summary>
	private void OnStateInactiveStart()
	{
		ResetRace(false);
	}
	
	public void LogPlayerFrameMove(Vector3 framemove)
	{
		// Only forward movement along z during the Race state is counted; FinishLine frames are
		// not.
		if (raceState == RaceState.Race)
		{
			raceSessionStats.playerMoveDistance += framemove.z;
		}
	}
	
	/// <summary>
	/// The idle state waits for trackActive and then starts a race.
	/// </summary>
	private void UpdateInactive()
	{
		if (trackActive) 
		{
			StartRace();
		}
	}

	/// <summary>
	/// The order matters. ResetRace removes the old racers before SetupRace spawns new ones,
	/// InitializeRace then finds the start and finish markers, and Intro is entered last so the new
	/// racers receive it. Face-cam and video recording start when the platform supports them and
	/// the profile options are on.
	/// </summary>
	public void StartRace()
	{
		ResetRace(true);
		SetupRace();
		InitializeRace();
		SwitchState(RaceState.Intro);
	    
		// Apply consumable icons to selected equipment
		if (Singleton<UIManager>.Instance)
		{		
			Singleton<UIManager>.Instance.UpdateConsumableIcons();
		}

		// Start facecam.
		if(Singleton<MonsterQualitySettingsManager>.Instance.m_EveryPlaySupported &&
		   Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordFace
		   && Everyplay.IsRecordingSupported())
		{
			Everyplay.FaceCamStartSession();
			iPhoneSpeaker.ForceToSpeaker();
		}
		// End facecam.
		
		// Start recording.
		if(Singleton<MonsterQualitySettingsManager>.Instance.m_EveryPlaySupported &&
		   Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordVideo
		   && Everyplay.IsRecordingSupported())
		{
			Everyplay.StartRecording();
			iPhoneSpeaker.ForceToSpeaker();
		}
		// End start recording.

		// Disable the loading screen.
		Singleton<MenuMainScript>.Instance.DeactivateLoadingScreen();
		
		// Show the pause menu.
		if (Singleton<UIManager>.Instance.pauseScreen) { Singleton<UIManager>.Instance.pauseScreen.ShowPauseButton(); }
	}
	
	private void UpdateIntro()
	{
		bool finishEarly = false;
		// && binds tighter than ||, so intro == false in Settings skips on its own. A player tap
		// only skips when the game is not paused and the intro has played past 0.01 s, which also
		// rules out the -1 returned when no intro is active.
		if (!Singleton<GameManager>.Instance.IsGamePaused() && playerRacerMain && 
		    playerRacerMain.monsterInput.inputActionDownFixed && introSequenceHandler.GetAnimationTime() > 0.01f ||
		    Settings.current.intro == false)
		{
			// We want to allow the player to skip the intro as well.
			finishEarly = true;
		}
		
		if (introSequenceHandler.isFinished() || finishEarly)
		{
			introSequenceHandler.Deactivate();
			SwitchState(RaceState.WaitingToStart);
		}
	}

	private void UpdateWaitingToStart()
	{
		// fingerTime only wraps while the tutorial finger is visible; otherwise it keeps growing.
		if (tutorialLevel == 1 && Singleton<UIManager>.Instance.tutorialFinger.gameObject.activeInHierarchy)
		{
			if (fingerTime > 2.5f) { fingerTime = 0.0f; }
		}
		fingerTime += Time.deltaTime;

		if (playerRacerMain)
		{
		    // Holding input starts the countdown. In tutorial level 1 it also opens the
		    // start-timing tutorial and pauses the game.
		    if (playerRacerMain.monsterInput.inputActionHold)
			{
				SwitchState(RaceState.Countdown);

				if (tutorialLevel == 1)
				{
					TutorialManager.ActivateTutorial("THStartTiming");
					Singleton<TutorialManager>.Instance.tutorialWindow = true;
					Singleton<TutorialManager>.Instance.startPause = true;
					Singleton<GameManager>.Instance.PauseGame();
				}
			}
		}
		else
		{
			// With no player racer, for example after a failed spawn, the countdown starts at
			// once.
			SwitchState(RaceState.Countdown);
		}
	}
	
	private void UpdateCountdown()
	{
		// Counts down with game-scaled time; with countdown 2.0 and steps of 0.02 s, it takes 100
		// fixed steps.
		countdownCurrent -= AdvancedTime.dtGame1;
		if (countdownCurrent <= 0.0f || Settings.current.countdown == false )
		{
			SwitchState(RaceState.Race);
			Singleton<UIManager>.Instance.tutorialFinger.gameObject.SetActive(false);
		}
	}
	
	private void UpdateRace()
	{
		// Also called during FinishLine, so the timer keeps running for racers who finish after
		// the player.
		raceTimer += AdvancedTime.dtGame1;
		
		if (playerRacerMain && playerRacerMain.monsterState == MonsterMain.MonsterState.RaceCrashed)
		{
            // A tap zeroes the wait so the crashed race ends on this step.
            if (playerRacerMain && playerRacerMain.monsterInput.inputActionDownFixed)
			{
				resetTimeoutCurrent = 0.0f;
			}

			resetTimeoutCurrent -= AdvancedTime.dtGame1;
			// When the wait runs out, the race ends for the crashed player: remaining racers get
			// fake finishes, the end screen shows, the challenge result is sent, and the state
			// becomes RacePlayerCrash.
			if (resetTimeoutCurrent <= 0.0f)
			{
				MonsterAudioManager.PlayMusic(commonRaceAudio.MusicSting, true);
				FakeResults();
				DisplayFinishScore();
				DeactivateChallenge(true);
				SwitchState(RaceState.RacePlayerCrash);
			}
		}
		
		// In debug builds, holding O and pressing L finalizes the race straight away.
		if (Debug.isDebugBuild && Input.GetKey(KeyCode.O) && Input.GetKeyDown(KeyCode.L))
		{
			FinalizeRace(true);
		}
	}

	void UpdateFinishLine()
	{
		// A tap inside a slow-motion camera area stops both of its time-scale curves and restores
		// normal game speed.
		if (playerRacerMain && playerRacerMain.monsterInput.inputActionDownFixed)
		{
			if (Singleton<MonsterCameraManager>.Instance.activeCameraArea != null)
			{
				if (Singleton<MonsterCameraManager>.Instance.activeCameraArea.activateTimeScaleCurve.GetStartCurveValue() < 0.5f)
				{		
					Singleton<MonsterCameraManager>.Instance.activeCameraArea.activateTimeScaleCurve.Deactivate();
					Singleton<MonsterCameraManager>.Instance.activeCameraArea.deactivateTimeScaleCurve.Deactivate();
					AdvancedTime.scaleGame1 = 1.0f;
				}
			}
		}
	}
	
	/// <summary>
	/// The outro ends on a tap, when its sequence finishes, or after 0.2 s of animation on a
	/// BigJump track. Without track data, the bigJumpTrack flag in Settings does the same. It then
	/// shows the finish screen and resolves any challenge.
	/// </summary>
	private void UpdateOutro()
	{
		bool finishEarly = false;
		if (playerRacerMain && playerRacerMain.monsterInput.inputActionDownFixed)
		{
			// Skip
			finishEarly = true;
		}
		else
		{
			if (currentRaceSetupData.track != null)
			{
				if (outroSequenceHandler.GetAnimationTime() > 0.2f && currentRaceSetupData.track.Type == "BigJump")
				{
					// Wait briefly so the outro does not conclude immediately
					finishEarly = true;
				}
			}
			else if (Settings.current != null && Settings.current.bigJumpTrack &&outroSequenceHandler.GetAnimationTime() > 0.2f)
			{	// when skipping the scene..
				finishEarly = true;
			}
		}
		
		if (outroSequenceHandler.isFinished() || finishEarly)
		{
			SwitchState(RaceState.OutroDone);
			DisplayFinishScore();
			DeactivateChallenge(true);
			// In debug mode with reloadOnEnd set, the race is finalized straight after the outro.
			if (Singleton<GameManager>.Instance.debugMode && Settings.current.reloadOnEnd)
			{	
				FinalizeRace(true);
			}
		}
	}

	private void LogRaceStats()
	{
		if (raceSessionStats != null)
		{
			Dictionary<string, string> dim = new Dictionary<string, string>();
			dim["RaceName"] = raceSessionStats.raceName;

			dim["HasCrashed"] = raceSessionStats.hasCrashed.ToString();
			float perfection = 0.0f;
			if (raceSessionStats.jumpsComplete > 0)
			{
				// Average jump accuracy as a rounded-up percentage: 2.7 summed over 3 jumps is
				// 0.9, which gives "90.000". With no jumps it logs 0.
				perfection = Mathf.CeilToInt((((float)raceSessionStats.jumpPerfection) / ((float)raceSessionStats.jumpsComplete))*100.0f);
			}
			dim["JumpPerfection"] = perfection.ToString("F3");
			dim["StuntWin"] = raceSessionStats.stuntWin.ToString();
			dim["StuntFail"] = raceSessionStats.stuntFail.ToString();
			dim["PlayerPos"] = raceSessionStats.playerPos.ToString();
			dim["PlayerTime"] = raceSessionStats.playerTime.ToString();
			dim["AverageFPS"] = Mathf.CeilToInt(fpsChecker.lastAverageFPS).ToString();
			dim["MaxFPS"] = Mathf.CeilToInt(fpsChecker.lastMaxFPS).ToString();
			dim["MinFPS"] = Mathf.CeilToInt(fpsChecker.lastMinFPS).ToString();
			MainAnalytics.Log("RaceStats", dim);
		}
	}

	public void OnRaceFinishedCallbacks()
	{
		Singleton<MonsterProfileManager>.Instance.OnRaceFinished(raceSessionStats);
		OBRIFEN.MonsterDailyRaceManager.Instance.OnRaceFinished(currentRaceSetupData, raceSessionStats);
	}

	/// <summary>
	/// The quit flag is set before finalizing so the profile and mechanic callbacks can see it.
	/// </summary>
	public void QuitRace()
	{
		raceSessionStats.playerquit = true;
		FinalizeRace(true);
	}

	/// <summary>
	/// Ends the race for good. It disables recording and any challenge, runs every callback that
	/// reads raceSessionStats, closes the FPS sample and logs analytics, all before
	/// SwitchState(Inactive) wipes the stats. It then clears the sequence pools and either reloads
	/// the track scene (debug or no GameManager) or returns to the main menu.
	/// </summary>
	public void FinalizeRace(bool returntomainmenu)
	{
		trackActive = false;   
		Singleton<UIManager>.Instance.tapToStartTextLabel.gameObject.SetActive(false);
		Singleton<RaceRecorder>.Instance.enableRecording = false;
		DeactivateChallenge(false);

		OnRaceFinishedCallbacks();

		if (Singleton<MonsterMechanicManager>.Instance && returntomainmenu)
		{
			Singleton<MonsterMechanicManager>.Instance.OnRaceFinished(raceSessionStats);
		}
		if (Singleton<MonsterMechanicManager>.Instance && returntomainmenu)
		{
			Singleton<SalesAndPromotionsManager>.Instance.OnRaceFinished(raceSessionStats);
		}
		outroSequenceHandler.Deactivate();

		fpsChecker.End();

		LogRaceStats();
		
		// Set up state for next time
		SwitchState(RaceState.Inactive);
		
		// After this the intro and outro must register again before they can play in the next
		// race.
		ClearSequence();

		MonsterAudioManager.StopMusic();

		if (Singleton<MonsterTrackUIManager>.Instance)
		{
			Singleton<MonsterTrackUIManager>.Instance.Cleanup();
		}

		// Reload track level if were using debug monsterbuilder
		if (returntomainmenu)
		{
			if (!Singleton<GameManager>.Instance || Singleton<GameManager>.Instance.debugMode)
			{
				ReloadSelectedTrackLayers();
			}
			else
			{
				Singleton<RacePlayback>.Instance.ClearPlaybackData();
				ReturnToMainMenu();
			}
		}
		
		
		// Stop face cam.
		if(Everyplay.IsRecording())
		{
			Everyplay.StopRecording();
		}
		
		if(Everyplay.FaceCamIsSessionRunning())
		{
			Everyplay.FaceCamStopSession();
		}
		// End stop facecam.

		ScreenshotManager.ResetSession();

		// Hide the pause menu.
		if (Singleton<UIManager>.Instance.pauseScreen) { Singleton<UIManager>.Instance.pauseScreen.HidePauseButton(); }
	}
	
	//--------------------------------------------
	// Sequence functions
	//--------------------------------------------
	private void ClearSequence()
	{
		introSequenceHandler.ClearAll();
		finishLineSequenceHandler.ClearAll();
		outroSequenceHandler.ClearAll();
	}
	
	/// <summary>
	/// Called once per fixed step, it runs the update for the current state. RacePlayerCrash and
	/// OutroDone only ask the ad manager each step, using a key for a crash, a win (place 0) or a
	/// loss.
	/// </summary>
	private void UpdateRaceLoop()
	{
		switch(raceState)
		{
		default:
			break;
		case RaceState.Inactive:
			UpdateInactive();
			break;
		case RaceState.Intro:
			UpdateIntro();
			break;
		case RaceState.WaitingToStart:
			UpdateWaitingToStart();
			break;
		case RaceState.Countdown:
			UpdateCountdown();
			break;
		case RaceState.Race:
			UpdateRace();
			break;
		case RaceState.RacePlayerCrash:
			Singleton<AddsManager>.Instance.ShowAddObeyTimer("RaceEndCrash");
			break;
		case RaceState.FinishLine:
			// FinishLine keeps the race timer running and adds the tap-to-skip for slow motion.
			UpdateRace();
			UpdateFinishLine();
			break;
		case RaceState.Outro:
			UpdateOutro();
			break;
		case RaceState.OutroDone:
			RacerResult playerreust = raceSessionStats.GetPlayerRaceResult();
			if (playerreust.position == 0)
				Singleton<AddsManager>.Instance.ShowAddObeyTimer("RaceEndWin");
			else
				Singleton<AddsManager>.Instance.ShowAddObeyTimer("RaceEndLoose");
			break;
		}
	}
	
	private void UpdateAudio()
	{
		commonRaceAudio.Update(AdvancedTime.dtSystem);
	}

	private void ApplySettings()
	{
		scoreToGoldRatio = settings.GetFloat(sScoreToGoldMultiplier);
	}

	void Update()
	{
		fpsChecker.Update();

		if (!OBRIFEN.GameSettings.Check(settings, ApplySettings))
		{
			return;
		}
	}
	
	/// <summary>
	/// Audio updates before the state machine on every fixed step. The audio listener is then
	/// reassigned to the current main camera, so it follows camera switches.
	/// </summary>
	private void FixedUpdate()
	{
		UpdateAudio();
		UpdateRaceLoop();
		if (AudioManager.Instance != null && Camera.main != null)
		{
			AudioManager.Instance.LocalAudioListener = Camera.main.gameObject.GetComponent<AudioListener>();
		}
	}
    

	[System.Serializable]
	public enum EPlayerActionEvent
	{
		eStart,
        eJump,
		eJumpFail,
		eStunt,
		eStuntFail,
		eStuntCombo,
		eStuntComboFail,
		eChallengeLoop,
		eBoostArea
	}
	
	/// <summary>
	/// Scores one timed player action from its accuracy. Truncated 100 × accuracy gives 0.876 → 87,
	/// and anything above scoreAccuracyRoundTo100 gives 100. The UI rating only names the rank used
	/// in analytics; the score and accuracy then go into the matching stats and to the UI.
	/// </summary>
	public void OnPlayerActionEvent(MonsterMain main, EPlayerActionEvent type, float accuracy)
	{
		int result = 0;

		float maxscore = 100.0f;
		
		// Rating:
		Color tmp;
		string str;
		int playerrating = -1;
		string rank = string.Empty;;
		if (type == EPlayerActionEvent.eStart)
		{
			playerrating = Singleton<UIManager>.Instance.GetAccuracySettings(Singleton<UIManager>.Instance.multiplierStartData, accuracy, out tmp, out str);
		}
		else
		{
			playerrating = Singleton<UIManager>.Instance.GetAccuracySettings(Singleton<UIManager>.Instance.multiplierJumpData, accuracy, out tmp, out str);
		}
		// Ratings of 0 or less are Miss, 1 is Good, 2 is Excellent, 3 is Perfect, and anything
		// higher is SuperPerfect.
		if (playerrating <= 0)
		{	
			rank = "Miss";
		}
		else if(playerrating == 1)
		{	
			rank = "Good";
		}
		else if(playerrating == 2)
		{	
			rank = "Excellent";
		}
		else if(playerrating == 3)
		{	
			rank = "Perfect";
		}
		else
		{
			rank = "SuperPerfect";
		}

		if (accuracy > scoreAccuracyRoundTo100)
		{
			result = (int)maxscore;
		}
		else
		{
			result = (int)(maxscore * accuracy);
		}

		if (type == EPlayerActionEvent.eStart)
		{
			// Start accuracy is rescaled so that 0.69 already counts as perfect: 0.5 / 0.69 =
			// 0.7246 gives 72, and 0.69 or more clamps to 1.0 and gives 100.
			float tofull = 0.690f;
			float newac = accuracy/tofull;
			newac = Mathf.Clamp(newac, 0.0f, 1.0f);
			if (newac > scoreAccuracyRoundTo100)
			{
				result = (int)maxscore;
			}
			else
			{
				result = (int)(maxscore * newac);
			}
		}
		
		if (accuracy < 0.0f)
		{ // chance to get killed in the score.
			result = 0;
		}

		switch(type)
		{
		case EPlayerActionEvent.eStart:
			// The start happens once per race, so its score and accuracy overwrite rather than
			// add.
			raceSessionStats.playerStartScore = result;
			raceSessionStats.startPerfection = accuracy;
			MainAnalytics.Log("Event_Start_"+rank);
			break;
		case EPlayerActionEvent.eChallengeLoop:
			raceSessionStats.playerChallengeLoopScore += result;
			++raceSessionStats.playerChallengeLoopComplete;
			raceSessionStats.playerChallengeLoopPerfection += accuracy;
			Singleton<MonsterTrackUIManager>.Instance.OnGenericPress(main);
			MainAnalytics.Log("Event_Loop_"+rank);
			break;
		case EPlayerActionEvent.eJump:
			raceSessionStats.playerJumpScore += result;
			++raceSessionStats.jumpsComplete;
			raceSessionStats.jumpPerfection += accuracy;
			Singleton<MonsterTrackUIManager>.Instance.OnGenericPress(main);
			MainAnalytics.Log("Event_Jump_"+rank);
			break;
		case EPlayerActionEvent.eStunt:
			raceSessionStats.playerStuntScore += result;
			++raceSessionStats.stuntWin;
			raceSessionStats.stuntPerfection += accuracy;
			Singleton<MonsterTrackUIManager>.Instance.OnGenericPress(main);
			MainAnalytics.Log("Event_Stunt_"+rank);
			break;
		case EPlayerActionEvent.eStuntFail:
			++raceSessionStats.stuntFail;
			Singleton<MonsterTrackUIManager>.Instance.OnGenericPress(main);
			MainAnalytics.Log("Event_StuntFail_"+rank);
			break;
		case EPlayerActionEvent.eStuntCombo:
			raceSessionStats.playerFailableStuntScore += result;
			++raceSessionStats.stuntWin;
			raceSessionStats.stuntPerfection += accuracy;
			// The combo bonus is added after the stats are updated, so it only shows in the score
			// popup. With a result of 80 and stuntCombo 1.5, the popup shows 230 while
			// playerFailableStuntScore gains 80.
			result += (int)(main.monsterStunt.stuntCombo*100.0f);
			Singleton<MonsterTrackUIManager>.Instance.OnGenericPress(main);
			MainAnalytics.Log("Event_StuntCombo_"+rank);
			break;
		case EPlayerActionEvent.eBoostArea:
			// Boost areas add to the stunt score but not to stuntWin or stuntPerfection. eJumpFail
			// and eStuntComboFail reach the default branch and change no stats, though the UI
			// still hears about them.
			raceSessionStats.playerStuntScore += result;
			Singleton<MonsterTrackUIManager>.Instance.OnGenericPress(main);
			MainAnalytics.Log("Event_BoostArea_"+rank);
			break;
		default:
			break;
		}


		Singleton<UIManager>.Instance.OnPlayerActionEvent(type, accuracy);
		Singleton<UIManager>.Instance.SpawnScorePrefab(type, accuracy, result);
	}
	

	public bool IsRaceInProgress()
	{
		// Only the Race state counts; FinishLine does not.
		return raceState == RaceState.Race;
	}
	
	public bool CanShowPauseButton()
	{
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive)
		{
			return false;
		}

		return true;
	}

	public bool CanRestartRace()
	{
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive)
		{
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// No fuel is taken when the player crashed or has no final position yet (-1).
	/// </summary>
	public bool WillRestartTakeFuel()
	{
		if (raceSessionStats != null)
		{
			if (raceSessionStats.hasCrashed)
			{	// Crashed, dont take fuel
				return false;
			}

			if (playerRacerMain && playerRacerMain.monsterRaceResult.raceFinalPosition == -1)
			{	// bad hack to here to detect premature finish race reset and disable fuel drain.
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Covers WaitingToStart, Countdown, Race, RacePlayerCrash and FinishLine, but hides the HUD
	/// while the player is crashed.
	/// </summary>
	public bool CanShowRaceHUD()
	{
		if (raceState > RaceState.Intro && Singleton<RaceManager>.Instance.raceState <= RaceState.FinishLine)
		{
			if (playerRacerMain && playerRacerMain.monsterState == MonsterMain.MonsterState.RaceCrashed)
			{
				return false;
			}
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Same range as the HUD, but it needs a player racer and also hides after a failed jump.
	/// </summary>
	public bool CanShowConsumables
	{
		get
		{
			if (raceState > RaceState.Intro && raceState <= RaceState.FinishLine && playerRacerMain)
			{
                if (playerRacerMain.monsterMovement.wasFailJump() || playerRacerMain.monsterState == MonsterMain.MonsterState.RaceCrashed)
				{
					return false;
				}

				return true;
			}
			return false;
		}
	}

	/// <summary>
	/// Inside the range it returns true when there is no player racer. With a player, it hides
	/// after a failed jump, a crash, or while boostUnlocked is 0 or less.
	/// </summary>
	public bool CanShowBoost
	{
		get
		{
			// While in track functions can be used.
			if (raceState > RaceState.Intro && raceState <= RaceState.FinishLine)
			{
                if (playerRacerMain)
				{
                    if (playerRacerMain.monsterMovement.wasFailJump() || playerRacerMain.monsterState == MonsterMain.MonsterState.RaceCrashed)
					{
						return false;
					}

					// If boost is locked.
                    if (playerRacerMain.monsterStats.combinedStats.boostUnlocked.value <= 0)
					{
						return false;
					}
				}
				
				return true;
			}
			return false;
		}
	}
	
	public bool CanShowIndicator
	{
		get
		{
			// The strict < leaves FinishLine out, unlike the other checks.
			if (raceState > RaceState.Intro && raceState < RaceState.FinishLine)
			{
                if (playerRacerMain)
				{
                    if (playerRacerMain.monsterMovement.wasFailJump() || playerRacerMain.monsterState == MonsterMain.MonsterState.RaceCrashed)
					{
						return false;
					}
				}
				
				return true;
			}
			return false;
		}
	}
}
