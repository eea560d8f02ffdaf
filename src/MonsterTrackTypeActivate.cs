/*
 * Activates one track's setup objects and race settings and then claims the RaceManager's single
 * active-track flag. Activate runs in Start, and the flag is only set in the first Update, so a
 * second track activating later reports the clash. In debug mode, or with no GameManager, a clash
 * freezes time; otherwise it ends the race.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterTrackTypeActivate : MonoBehaviour {

	public bool thisActivated = false;
	public List<GameObject> activateOnStart;
	public bool restartIfCrash = false;
	public bool endScreen = true;
	public string endWithTutorial = "EndTutorial01";
		
	/// <summary>
	/// Returns true when another track already holds the flag and reacts to it: time scale 0 stops
	/// play when there is no GameManager or debug mode is on; otherwise FinalizeRace(true) is
	/// called.
	/// </summary>
	public bool IsTrackAlreadyActive()
	{
		if(Singleton<RaceManager>.Instance.trackActive)
		{			
			if(!Singleton<GameManager>.Instance || Singleton<GameManager>.Instance.debugMode)
			{
				Time.timeScale = 0;
            }
            else
            {
                Singleton<RaceManager>.Instance.FinalizeRace(true);
            }

			Debug.LogError("More than one track is trying to be active! second activate: " + Utility.GetGameObjectPath(this.gameObject));

			return true;
		}

		return false;
	}

	public void Activate()
	{		
		// Ensure that we don't have previous track that are active
		string message = "Track Type Activate: " + Utility.GetGameObjectPath(this.gameObject);

		Debug.Log(message);

		if(IsTrackAlreadyActive())
		{
			return;
		}

		// setupRace
		foreach(GameObject g in activateOnStart)
		{			
			g.SetActive(true);
		}
		
		// Copies this track's end-screen and crash-restart choices into the RaceManager for the
		// race.
		Singleton<RaceManager>.Instance.specialSceneSettings.normalEndScreen = endScreen;
		Singleton<RaceManager>.Instance.specialSceneSettings.endScreenTutorial = endWithTutorial;
		Singleton<RaceManager>.Instance.specialSceneSettings.restartIfCrash = restartIfCrash;
		
		thisActivated = true;
	}

	void Start () {
		Activate();
	}
	
	void Update () {
		// Claims the flag one frame after Activate, checking again for a clash, and then disables
		// itself so this runs once.
		if(thisActivated)
		{
            if (IsTrackAlreadyActive())
            {
                enabled = false;
                return;
            }

			Singleton<RaceManager>.Instance.trackActive = true;
			enabled= false;
		}
	}
}
