/*
 * Runs one monster's stunt cycle from the four area callbacks. Entering a start area stores it and
 * clears the lock. Inside it, a bot, a player pressing the action, or cheat mode activates a
 * stunt. Reaching the end area wins the stunt, and leaving the start area without activating fails
 * it. Results go to the RaceManager for the player and to the game callback script when one is
 * set. Air stunts draw indices from a playlist; land stunts pick one at random.
 */
using System.Collections.Generic;

using UnityEngine;

public class MonsterStunt : MonsterComponent
{
	float _stuntValue = 0.0f;
	int _stuntIndex = 0;
	
	public float currentStuntAccuracy = 0.0f;
	public int maxAirStunts = 0;
	public int maxLandStunts = 0;
	
	//used to prevent an instant activation of the stunt when the monster is jumping into a stunt zone
	private bool stuntLock = false;
	
	private bool inStartStuntArea = false;
	private bool inEndStuntArea = false;
	private bool alreadyFailed = false;
	
	public bool stuntActive = false;
	public float stuntLastAccuracy = 0.0f;
	
	public int stuntCombo = 0;

	public bool crashOnFail = false;

	MonsterStuntAreaRoot currentStuntArea = null;
	List<int> allAvailableStunts = new List<int>();
	List<int> stuntsPlaylist = new List<int>();
	
	public float stuntValue
	{
		get{return _stuntValue;}
	}
	
	public int stuntIndex
	{
		get{return _stuntIndex;}
	}
	
	public List<int> GetAvailableStuntList()
	{
		return allAvailableStunts;
	}
	
	public void SetAvailableStunts(List<int> l)
	{
		allAvailableStunts = l;
	}
	
	/// <summary>
	/// Draws without repetition: the playlist is refilled from the available stunts only when
	/// empty, so with stunts 3, 5 and 7 each is used once before any repeats. Returns 0 when no
	/// stunts are available.
	/// </summary>
	private int GetNextStuntIndex()
	{
		int idx = 0;
		
		if (allAvailableStunts.Count==0)
			return idx;
		
		//if stuntsPlaylist is empty then fill all playable stunt index into it
		if (stuntsPlaylist.Count == 0)
		{
			//fill initial playlist with available stunts
			stuntsPlaylist.AddRange(allAvailableStunts.ToArray());
		}
		
		//pick random stunt from stuntsPlaylist
		int plistIdx = Random.Range(0,stuntsPlaylist.Count);
		
		idx = stuntsPlaylist[plistIdx];
		
		//remove from stuntPlylist so the stunt wont be played immediatly again
		stuntsPlaylist.RemoveAt(plistIdx);
		
		return idx;
	}
	
	private bool isAirStunt()
	{
		// Any height state other than grounded counts as an air stunt.
		return (main.monsterMovement.heightState != MonsterMovement.EHeightState.grounded);
	}
	
	public override void Initialize(MonsterMain m)
	{
		base.Initialize(m);

		_stuntIndex = -1;
	}
	
	private void ClearStuntLock()
	{
		stuntLock = false;
	}
	
	public void ActivateStunt()
	{
		//set lock to prevent instant stunt activation
		stuntLock = true;
		// Requires currentStuntArea to have been set by StartAreaEnter. The lock stops
		// UpdateComponent from activating again until the next StartAreaEnter clears it.
		stuntActive = true;
		
		
		if ( isAirStunt() )
		{
			_stuntIndex = GetNextStuntIndex();
		}
		else
		{		
			// The integer Random.Range excludes its upper bound, so land indices run from 0 to
			// maxLandStunts - 1.
			_stuntIndex = Random.Range(0,maxLandStunts);
			_stuntValue = 1.0f;
		}

		_stuntValue = 1.0f;

		stuntLastAccuracy = currentStuntArea.GetAccuracy(main);
		stuntLastAccuracy = main.monsterModifiers.GetAccuracyModified(stuntLastAccuracy);
		
		// Consecutive stunts in crash-on-fail areas raise the combo; a stunt in any other area
		// resets it to zero.
		if ( currentStuntArea.crashOnfail == true )
		{
			stuntCombo++;
		}
		else
		{
			stuntCombo = 0;
		}

		// Notify raceManager that player lands a successfull stunt
		if ( main.controllerType == MonsterMain.ControllerType.Player )
		{
			if ( crashOnFail == true )
			{
				Singleton<RaceManager>.Instance.OnPlayerActionEvent( main, RaceManager.EPlayerActionEvent.eStuntCombo, stuntLastAccuracy );
			}
			else
			{
				Singleton<RaceManager>.Instance.OnPlayerActionEvent( main, RaceManager.EPlayerActionEvent.eStunt, stuntLastAccuracy );
			}
			currentStuntArea.OnActivateStunt(stuntLastAccuracy);
		}
		
		// callback
		if (Singleton<GameManager>.Instance.monsterGameCallbackScript!=null)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnMonsterActivateStunt(main);
		}
	}
	
	public void DeactivateStunt()
	{
		stuntActive = false;
		
		if ( main.controllerType == MonsterMain.ControllerType.Player )
		{
			currentStuntArea.OnDeactivateStunt();
		}
		
		_stuntValue = 0.0f;
	}
	
	private void WinStunt()
	{
		DeactivateStunt();

		// store and log stunt session stats, used in raceResult
		if( main.controllerType == MonsterMain.ControllerType.Player )
		{
			Singleton<RaceManager>.Instance.raceSessionStats.stuntWin++;
		}
		
		currentStuntArea = null;
		
		if (Singleton<GameManager>.Instance.monsterGameCallbackScript!=null)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnMonsterWinStunt(main);
		}
	}
	
	private void FailStunt()
	{
		// Marks the failure so StartAreaExit does not fail the same area a second time.
		alreadyFailed = true;

		if ( crashOnFail == true )
		{
			main.DoCrash();
		}

		if (stuntActive == true)
		{
			DeactivateStunt();
		}

		// Notify raceManager player fails stunt
		if ( main.controllerType == MonsterMain.ControllerType.Player )
		{
			// Events and the area reset apply only to the player; for a bot, currentStuntArea
			// keeps its value until the next StartAreaEnter.
			if ( currentStuntArea != null )
			{
				if ( crashOnFail == true )
				{
					Singleton<RaceManager>.Instance.OnPlayerActionEvent( main, RaceManager.EPlayerActionEvent.eStuntComboFail, -1.0f );
				}
				else
				{
					Singleton<RaceManager>.Instance.OnPlayerActionEvent( main, RaceManager.EPlayerActionEvent.eStuntFail, -1.0f );
				}
				
				// Reset current area
				currentStuntArea = null;
			}
		}
		
		// callback
		if (Singleton<GameManager>.Instance.monsterGameCallbackScript!=null)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript.OnMonsterFailStunt(main);
		}
	}
	
	public override void UpdateComponent()
	{
		if (stuntActive) // currently stunting
		{
			// Winning needs both an active stunt and presence in the end area. WinStunt clears
			// stuntActive, so a stunt cannot be won twice.
			if ( inEndStuntArea )
			{
				//successfully finished the stunt/jump to endstuntarea
				WinStunt();
			}
		}
		else // not stunting
		{
			// Activation needs the monster inside a start area, no lock from an earlier
			// activation, not crashed, and not in a failed jump.
			if ( inStartStuntArea && !stuntLock && main.monsterState != MonsterMain.MonsterState.RaceCrashed && !main.monsterMovement.wasFailJump() )
			{
				bool canStunt = false;
				
				if (main.controllerType == MonsterMain.ControllerType.Bot)
				{
					canStunt = true;
				}
				else if (main.monsterInput.inputActionDownFixed || Singleton<RaceManager>.Instance.cheatMode)
				{
					canStunt = true;
				}
				
				if (canStunt)
				{
					//hit space while in range, enable stunt
					ActivateStunt();

					if ( main.controllerType == MonsterMain.ControllerType.Player )
					{
						Singleton<RaceRecorder>.Instance.RecordMonsterEvent( RaceRecorder.RaceEventType.Stunt, Singleton<RaceManager>.Instance.raceTimer, stuntLastAccuracy );
					}
				}
			}
		}
		
		//update ingame ui
		if (currentStuntArea != null)
		{
			if (main.controllerType == MonsterMain.ControllerType.Player)
			{
				// The accuracy display updates while an area is stored; WinStunt and the player's
				// failure path clear it, which stops the updates.
				MonsterTrackUIManager.Instance.SetCurrentAccuracy(currentStuntArea.GetAccuracy(main));
			}
		}
	}
	
	public void StartAreaEnter(MonsterStuntAreaRoot msar)
	{
		currentStuntArea = msar;
		inStartStuntArea = true;
		alreadyFailed = false;
		
		crashOnFail = msar.crashOnfail;
		
		//also unlock for some activating test
		ClearStuntLock();
	}
	
	public void StartAreaExit(MonsterStuntAreaRoot msar)
	{
		inStartStuntArea = false;

		//it should have timed out..
		if (!stuntActive && !alreadyFailed)
		{
			// Leaving the start area without having activated counts as a failed stunt.
			FailStunt();
		}
		
		crashOnFail = msar.crashOnfail;
	}
	
	public void EndAreaEnter(MonsterStuntAreaRoot msar)
	{
		inEndStuntArea = true;
		crashOnFail = msar.crashOnfail;
	}
	
	public void EndAreaExit(MonsterStuntAreaRoot msar)
	{
		inEndStuntArea = false;
		
		// A stunt still active when the end area is left is won here instead of in
		// UpdateComponent.
		if (stuntActive)
		{
			WinStunt();
		}
		
		crashOnFail = msar.crashOnfail;
	}
}
