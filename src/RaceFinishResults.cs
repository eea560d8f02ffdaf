/*
 * Fills the finish-line results panel when Activate is called. It replays the panel's animation
 * and tweens, then either lists racers sorted by finish time or, on Challenge and BigJump tracks,
 * shows a won or lost banner instead. Both paths then write the prize and bonus labels from the
 * race manager's session stats and notify the daily race manager. ResetResults hides every row.
 * OnResultAnimationFinished sets the status bar cash to profile cash plus the race's total reward.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

/// <summary>
/// Handles the race finish UI underneath finish line
/// </summary>
public class RaceFinishResults : MonoBehaviour
{
    public UILabel racePrize;
    public UILabel perfectStart;
    public UILabel jumpPerfection;
    public UILabel styleBonus;
    public UILabel totalCash;
    public GameObject IconRunVideo;
    public UIWidget challengeWonWidget;
    public UIWidget challengeLostWidget;
    public UILabel challengeLostLabel;

    /// <summary>
    /// One row per displayed place. Rows beyond the number of results are hidden, so the list
    /// length caps how many racers appear.
    /// </summary>
    public List<RaceResultUIElement> finishResultsData = new List<RaceResultUIElement>();

    /// <summary>
    /// Written to the three bonus labels when the player crashed.
    /// </summary>
    const string zeroString = "0";

    public void Activate()
    {
        // Either widget reference may be unassigned; both are then looked up by child object name,
        // inactive children included. Later calls skip this search once both are found.
        if (challengeWonWidget == null || challengeLostWidget == null)
        {
            UIWidget[] widgets = GetComponentsInChildren<UIWidget>(true);
            for (int i = 0; i < widgets.Length; i++)
            {
                if (widgets[i].name == "PreChallengeWon")
                {
                    challengeWonWidget = widgets[i];
                }
                else if (widgets[i].name == "PreChallengeLost")
                {
                    challengeLostWidget = widgets[i];
                }
            }

            if (challengeLostWidget)
            {
                UILabel[] labels = challengeLostWidget.transform.GetComponentsInChildren<UILabel>(true);
                for (int i = 0; i < labels.Length; i++)
                {
                    if (labels[i].name == "Text")
                    {
                        challengeLostLabel = labels[i];
                        // Hidden here; the challenge branch below decides when it appears.
                        challengeLostLabel.gameObject.SetActive(false);
                        break;
                    }
                }
            }
        }

        bool isChallenge = false;

        // A race without track data is treated as a normal race and gets the results list.
        if (Singleton<RaceManager>.Instance.currentRaceSetupData.track != null)
        {
            var type = Singleton<RaceManager>.Instance.currentRaceSetupData.track.Type;
            if (type == "Challenge" || type == "BigJump")
            {
                isChallenge = true;
            }
        }

        // Read before the sort below; sorting does not change the count.
        int count = Singleton<RaceManager>.Instance.raceSessionStats.resultList.Count;

        // Replays the animator and rewinds every active child tweener so a repeated activation
        // animates from the start.
        GetComponent<Animator>().Play(0);

        UITweener[] parent_tweeners = GetComponentsInChildren<UITweener>();
        for (int i = 0; i < parent_tweeners.Length; i++)
        {
            parent_tweeners[i].ResetToBeginning();
            parent_tweeners[i].enabled = true;
        }

        IconRunVideo.SetActive(Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordVideo);

        // Sort race result
        Singleton<RaceManager>.Instance.raceSessionStats.resultList = Singleton<RaceManager>.Instance.raceSessionStats.resultList.OrderBy(rr => rr.finishtime).ToList();

        if (!isChallenge)
        {
            if (challengeWonWidget)
                challengeWonWidget.gameObject.SetActive(false);

            if (challengeLostWidget)
                challengeLostWidget.gameObject.SetActive(false);

            // After the ascending sort, row i shows the i-th fastest result. For example, 3
            // results and 5 rows fill rows 0 to 2 and hide rows 3 and 4.
            for (int i = 0; i < finishResultsData.Count; i++)
            {
                if (i < count)
                {
                    var monsterConfig = Singleton<RaceManager>.Instance.raceSessionStats.resultList[i].monster;
                    bool crashed = Singleton<RaceManager>.Instance.raceSessionStats.resultList[i].crashed;
                    string iconName = "IcoMonster01";
                    string theName = "PLAYER";
                    Color playerColor = Color.red;
                    // Only the player gets red and its own icon. Playback entries keep the default
                    // icon, bots use their configured icon, and both are blue.
                    switch (monsterConfig.controllerType)
                    {
                        case MonsterMain.ControllerType.Player:
                            playerColor = Color.red;
                            iconName = "TexIcoPlayer";
                            break;
                        case MonsterMain.ControllerType.Playback:
                            playerColor = Color.blue;
                            break;
                        case MonsterMain.ControllerType.Bot:
                            playerColor = Color.blue;
                            iconName = monsterConfig.iconName;
                            break;
                    }

                    // The shown name comes from the monster's UserID for every controller type.
                    theName = monsterConfig.UserID;

                    string strFinishTime = Singleton<RaceManager>.Instance.GetFormattedTime(Singleton<RaceManager>.Instance.raceSessionStats.resultList[i].finishtime);

                    finishResultsData[i].Set(theName, iconName, strFinishTime, playerColor, crashed);
                }
                else
                {
                    finishResultsData[i].Hide();
                }
            }
        }
        else
        {
            // Challenge tracks show no per-racer rows, only the won or lost banner.
            foreach (RaceResultUIElement element in finishResultsData)
            {
                element.Hide();
            }

            // Won means the player did not crash and finished in position 0, the first place.
            bool isChallengeWon = !Singleton<RaceManager>.Instance.raceSessionStats.hasCrashed && Singleton<RaceManager>.Instance.GetPlayerRacer().monsterRaceResult.raceFinalPosition == 0;

            if (challengeWonWidget)
                challengeWonWidget.gameObject.SetActive(isChallengeWon);

            if (challengeLostWidget)
                challengeLostWidget.gameObject.SetActive(!isChallengeWon);

            if (!isChallengeWon && challengeLostLabel != null && isChallenge)
            {
                // WARNING - EXTREMELY UGLY HACK - here to enhance player experience by showing a message if they
                // did not complete the speed challenge due to not having high enough speed.
                if (Singleton<RaceManager>.Instance.currentRaceSetupData.track.Type == "BigJump")
                {
                    // The track rating is compared with the speed stat of the active vehicle. For
                    // example, rating 120 and speed 110 shows the label; speed 120 or more hides
                    // it.
                    float targetValue = (float)Singleton<RaceManager>.Instance.currentRaceSetupData.track.Rating;
                    OBRIFEN.VehicleProfile profile = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
                    CalculatedBikeUpgradeMatrix.Level level = Singleton<GameManager>.Instance.playerBikeData.GetVehicleStatsFromProfile(profile);
                    float playerMaxSpeed = level.speed;

                    challengeLostLabel.gameObject.SetActive(playerMaxSpeed < targetValue);
                }
                else
                {
                    challengeLostLabel.gameObject.SetActive(false);
                }
            }
            else if (challengeLostLabel != null)
            {
                challengeLostLabel.gameObject.SetActive(false);
            }
        }

        // The customization style bonus is added only to the style label, after the two stunt
        // scores are converted to gold.
        int styleBonusScore = Singleton<RaceManager>.Instance.currentRaceSetupData.playerCustomizationStyleBonus;
        int prize = Singleton<RaceManager>.Instance.raceSessionStats.rewardCashTrack;

        racePrize.text = prize.ToString();

        int finalScoreStart = Singleton<RaceManager>.Instance.ScoreToGold(Singleton<RaceManager>.Instance.raceSessionStats.playerStartScore);
        int finalScoreJump = Singleton<RaceManager>.Instance.ScoreToGold(Singleton<RaceManager>.Instance.raceSessionStats.playerJumpScore);
        int finalScoreStunts = Singleton<RaceManager>.Instance.ScoreToGold(Singleton<RaceManager>.Instance.raceSessionStats.playerStuntScore);
        int finalScoreFailableStunts = Singleton<RaceManager>.Instance.ScoreToGold(Singleton<RaceManager>.Instance.raceSessionStats.playerFailableStuntScore);

        // After a crash the three bonus labels read 0, while racePrize and totalCash still show
        // the session's reward values. Without a crash, stunts 40, failable 10 and style 5 show
        // 55.
        if (Singleton<RaceManager>.Instance.raceSessionStats.hasCrashed)
        {
            perfectStart.text = zeroString;
            jumpPerfection.text = zeroString;
            styleBonus.text = zeroString;
        }
        else
        {
            perfectStart.text = finalScoreStart.ToString();
            jumpPerfection.text = finalScoreJump.ToString();
            styleBonus.text = (finalScoreStunts + finalScoreFailableStunts + styleBonusScore).ToString();
        }

        int cash = Singleton<RaceManager>.Instance.raceSessionStats.rewardCashTotal;
        totalCash.text = cash.ToString();

        // Called last, after every label is set, with the setup and stats of the finished race.
        Singleton<OBRIFEN.MonsterDailyRaceManager>.Instance.OnResultScreenActivate(
            Singleton<RaceManager>.Instance.currentRaceSetupData, 
            Singleton<RaceManager>.Instance.raceSessionStats);
    }

    public void ResetResults()
    {
        for (int i = 0; i < finishResultsData.Count; i++)
        {
            RaceResultUIElement result = finishResultsData[i];
            result.Hide();
        }
    }

    public void OnResultAnimationFinished()
    {
        Debug.Log("Animation ended: " + Singleton<MenuMainScript>.Instance.menuState.ToString());
        // Example: profile cash 500 and reward total 120 show 620.
        Singleton<MenuMainScript>.Instance.statusBar.ingameCashLabel.text =
            (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Cash +
            Singleton<RaceManager>.Instance.raceSessionStats.rewardCashTotal).ToString();
    }
}
