/*
 * Runs the screen shown after a race ends. On activation it shows the finish results, chooses
 * which of the restart and watch-replay buttons stay visible, and re-lays out the button grid.
 * Button presses either move on to race selection or try to restart, with a fuel check first.
 */
using UnityEngine;

public class MenuRaceDoneStateScript : MenuStateBaseScript
{
    public RaceFinishResults raceFinishResults;
    public GameObject nextButton;
    public GameObject restartButton;
    public GameObject watchReplayButton;
    public UIGrid grid;
    
    public override void Activate ()
    {
        base.Activate ();
        raceFinishResults.Activate ();
        
        // Restart is hidden whenever a challenge is active; the check below can only hide it
        // further.
        restartButton.gameObject.SetActive(!Singleton<RaceManager>.Instance.challengeActive);
        
        // Restart is also hidden on a known track when either the player finished at position 0 on
        // a non-grindable track without crashing, or the track's type equals the daily race type.
        if(Singleton<RaceManager>.Instance.currentRaceSetupData.track != null
           &&((Singleton<RaceManager>.Instance.raceSessionStats.playerPos == 0
               && !Singleton<RaceManager>.Instance.currentRaceSetupData.track.Grindable
                && Singleton<RaceManager>.Instance.GetPlayerRacer().monsterState!=MonsterMain.MonsterState.RaceCrashed)
           	|| Singleton<RaceManager>.Instance.currentRaceSetupData.track.Type == Singleton<OBRIFEN.MonsterDailyRaceManager>.Instance.dailyTrackType))
        {
            restartButton.gameObject.SetActive(false);
        }
        
        // The null test lets the screen run without a replay button.
        if(watchReplayButton && Singleton<MonsterQualitySettingsManager>.Instance.IsLowestQuality())
        {
            watchReplayButton.SetActive(false);
        }

        // Repositioning after visibility changes lets the grid lay out only the buttons left
        // active.
        if(grid != null)
        {
            grid.Reposition();
        }
    }

    public override void OnButtonPressed(GameObject button)
    {
        // With no next button assigned, any press is treated as next.
        if (nextButton == null || button == nextButton)
        {
            Singleton<MenuMainScript>.Instance.DeactivateActiveScreen ();
            Singleton<GameManager>.Instance.QueueMenuState (MenuMainScript.MenuState.RaceSelection, false);

            Singleton<RaceManager>.Instance.FinalizeRace (true);          
        }
        else if (button == restartButton)
        {       
            // A costly restart runs only if the profile holds the track's Fuel_Cost, truncated to
            // int; otherwise the not-enough-fuel message shows that amount.
            if(Singleton<RaceManager>.Instance.WillRestartTakeFuel())
            {
                if(Singleton<MonsterProfileManager>.Instance.activeProfile.economy.HasEnoughFuel(
                    (int)Singleton<GameManager>.Instance.selectedTrackData.Fuel_Cost))
                {
                    Singleton<GameManager>.Instance.SetRestartLevel (true);
                }
                else
                {
                    Singleton<MenuMainScript>.Instance.ActivateNotEnoughFuelMessage(
                        (int)Singleton<GameManager>.Instance.selectedTrackData.Fuel_Cost );
                }
            }
            else
            {
                // A restart that takes no fuel passes false, with no fuel check.
                Singleton<GameManager>.Instance.SetRestartLevel (false);
            }
        }
    }
}
