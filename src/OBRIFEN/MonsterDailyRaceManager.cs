/*
 * Runs the daily challenge from the active profile's dailyProgression. Each frame outside a race,
 * CheckStatus compares the seconds since the daily timer started with dayInSeconds. After one day
 * a won day advances; after two days the progression resets; the menu is notified in either case.
 * The result screen of a "Daily" track starts the timer on the first attempt, and a win pays
 * coins, gems and spins from three RewardGenerator schedules keyed on the day after the stored
 * progress. Reward parameters are read once, on the first Update. Inspector debug flags trigger
 * start, reset and advance.
 */
using UnityEngine;
using System;
using OBRIFEN;
using OBRIFEN_Beta;

namespace OBRIFEN
{
/// <summary>
/// Reward schedule: pays ValueInitial on DayInitial, then grows by ValueIncrementer every
/// DayIncrementer days, paying only on those days.
/// </summary>
[Serializable]
public class RewardGenerator
{
    public int m_ValueInitial;
    public int m_ValueIncrementer;

    public int m_DayInitial;
    public int m_DayIncrementer;

    public RewardGenerator() { }
    public int GetReward(int day)
    {
        if (m_DayInitial == day)
            return m_ValueInitial;

        // Example with ValueInitial 100, ValueIncrementer 50, DayInitial 1 and DayIncrementer 3:
        // day 4 gives n = 1 with no remainder, so 150; day 5 has a remainder and pays 0; day 7
        // pays 200. A DayIncrementer of 0 throws DivideByZeroException for any day other than
        // DayInitial.
        int n = (day - m_DayInitial) / m_DayIncrementer;
        int hasBonus = ((day - m_DayInitial) % m_DayIncrementer) == 0 ? 1 : 0;

        int reward = (m_ValueInitial + (m_ValueIncrementer * n)) * hasBonus;

        return reward;
    }
}

public class MonsterDailyRaceManager : Singleton<MonsterDailyRaceManager>
{
    /// <summary>
    /// Length of one daily period in seconds, 86400 by default.
    /// </summary>
    public int dayInSeconds = 60 * 60 * 24;
    public string dailyTrackType = "Daily";

    public bool debugDailyCantFail = false;
    public bool debugStartDaily = false;
    public bool debugResetDaily = false;
    public bool debugAdvanceDaily = false;

    public RewardGenerator m_RewardCoins = new RewardGenerator();
    public RewardGenerator m_RewardGems = new RewardGenerator();
    public RewardGenerator m_RewardSpins = new RewardGenerator();

    GameSettings.SettingsGroup m_DailyChallengeSettings = new GameSettings.SettingsGroup("DailyChallenge Settings");
    static readonly GameSettings.Alias m_DCR_CoinsValueInit  = new GameSettings.Alias("CoinsValueInit");
    static readonly GameSettings.Alias m_DCR_CoinsValueInc   = new GameSettings.Alias("CoinsValueInc");
    static readonly GameSettings.Alias m_DCR_CoinsDayInit    = new GameSettings.Alias("CoinsDayInit");
    static readonly GameSettings.Alias m_DCR_CoinsDayInc     = new GameSettings.Alias("CoinsDayInc");
    static readonly GameSettings.Alias m_DCR_GemsValueInit   = new GameSettings.Alias("GemsValueInit");
    static readonly GameSettings.Alias m_DCR_GemsValueInc   = new GameSettings.Alias("GemsValueInc");
    static readonly GameSettings.Alias m_DCR_GemsDayInit     = new GameSettings.Alias("GemsDayInit");
    static readonly GameSettings.Alias m_DCR_GemsDayInc      = new GameSettings.Alias("GemsDayInc");
    static readonly GameSettings.Alias m_DCR_SpinsValueInit  = new GameSettings.Alias("SpinsValueInit");
    static readonly GameSettings.Alias m_DCR_SpinsValueInc   = new GameSettings.Alias("SpinsValueInc");
    static readonly GameSettings.Alias m_DCR_SpinsDayInit    = new GameSettings.Alias("SpinsDayInit");
    static readonly GameSettings.Alias m_DCR_SpinsDayInc     = new GameSettings.Alias("SpinsDayInc");

    bool m_RewardInit = false;

    /// <summary>
    /// Copies twelve integers from the settings group into the coin, gem and spin generators.
    /// </summary>
    void InitRewards()
    {
        m_RewardCoins.m_ValueInitial    = m_DailyChallengeSettings.GetInt(m_DCR_CoinsValueInit);
        m_RewardCoins.m_ValueIncrementer = m_DailyChallengeSettings.GetInt(m_DCR_CoinsValueInc);
        m_RewardCoins.m_DayInitial      = m_DailyChallengeSettings.GetInt(m_DCR_CoinsDayInit);
        m_RewardCoins.m_DayIncrementer  = m_DailyChallengeSettings.GetInt(m_DCR_CoinsDayInc);


        m_RewardGems.m_ValueInitial     = m_DailyChallengeSettings.GetInt(m_DCR_GemsValueInit);
        m_RewardGems.m_ValueIncrementer = m_DailyChallengeSettings.GetInt(m_DCR_GemsValueInc);
        m_RewardGems.m_DayInitial       = m_DailyChallengeSettings.GetInt(m_DCR_GemsDayInit);
        m_RewardGems.m_DayIncrementer   = m_DailyChallengeSettings.GetInt(m_DCR_GemsDayInc);


        m_RewardSpins.m_ValueInitial    = m_DailyChallengeSettings.GetInt(m_DCR_SpinsValueInit);
        m_RewardSpins.m_ValueIncrementer = m_DailyChallengeSettings.GetInt(m_DCR_SpinsValueInc);
        m_RewardSpins.m_DayInitial      = m_DailyChallengeSettings.GetInt(m_DCR_SpinsDayInit);
        m_RewardSpins.m_DayIncrementer  = m_DailyChallengeSettings.GetInt(m_DCR_SpinsDayInc);
    }

    public long NextDailyInSeconds()
    {
        long startsec = MonsterUtility.TicksToSeconds(Singleton<MonsterProfileManager>.Instance.activeProfile.dailyProgression.dailyStartedTime);
        long curtime = MonsterUtility.TicksToSeconds(System.DateTime.Now.Ticks);

        // Seconds left in the current daily period. The value goes negative once the period is
        // over.
        long endsec = startsec + Instance.dayInSeconds;

        long remainingtime = endsec - curtime;

        return remainingtime;
    }

    public void MarkDailyRaceStart()
    {
        Singleton<MonsterProfileManager>.Instance.activeProfile.dailyProgression.StartDailyRaceTimer();
        Debug.Log("Daily started");
    }

    public void DebugControl()
    {
        DailyRaceProgress dp = Singleton<MonsterProfileManager>.Instance.activeProfile.dailyProgression;

        // Each debug flag is cleared as it is handled, so one toggle acts once. The start flag
        // resets the progression before starting the timer.
        if (debugStartDaily)
        {
            debugStartDaily = false;
            dp.ResetDaily();
            dp.StartDailyRaceTimer();
        }

        if (debugResetDaily)
        {
            debugResetDaily = false;
            dp.ResetDaily();
        }

        if (debugAdvanceDaily)
        {
            debugAdvanceDaily = false;
            dp.AdvanceDaily(dayInSeconds);
        }
    }

    public void CheckStatus()
    {
        if (Singleton<MonsterProfileManager>.Instance == null || 
            Singleton<MonsterProfileManager>.Instance.activeProfile.loaded == false)
        {
            return;
        }

        DailyRaceProgress dp = Singleton<MonsterProfileManager>.Instance.activeProfile.dailyProgression;

        // No timer runs until the first daily result arrives, so there is nothing to check yet.
        if (dp.waitingToStart == true)
            return;


        // Seconds elapsed since the daily timer started.
        long curTime = MonsterUtility.TicksToSeconds(System.DateTime.Now.Ticks - dp.dailyStartedTime);

        // Example: 100000 s elapsed is past one day but under two, so a won day advances by one
        // period. At 172800 s or more the progression resets, unless debugDailyCantFail is set; in
        // that case it falls through to the advance branch. A day that was not won, with between
        // one and two days elapsed, is left unchanged.
        if (curTime >= Singleton<MonsterDailyRaceManager>.Instance.dayInSeconds)
        {
            if (curTime >= Singleton<MonsterDailyRaceManager>.Instance.dayInSeconds * 2.0f && debugDailyCantFail == false)
            {
                dp.ResetDaily();
                Debug.Log("Daily resets");

                Singleton<MenuMainScript>.Instance.OnDailyResets();
            }
            else
            {
                if (dp.dayWon == true)
                {
                    dp.AdvanceDaily(Singleton<MonsterDailyRaceManager>.Instance.dayInSeconds);
                    Debug.Log("Daily Advances");

                    Singleton<MenuMainScript>.Instance.OnDailyAdvances();
                }
            }
        }
    }

    void Update()
    {
        // The return value is ignored and no callback is passed, so later setting changes do not
        // refresh the rewards.
        GameSettings.Check(m_DailyChallengeSettings, null); 

        // The group is assigned when the object is constructed, so InitRewards runs on the first
        // Update only.
        if (m_DailyChallengeSettings != null)
        {
            if (m_RewardInit == false)
            {
                m_RewardInit = true;
                InitRewards();
            }
        }

        // Status checks and debug handling are skipped while a race is running.
        if (Singleton<RaceManager>.Instance.IsRaceInProgress() == true)
            return;

        CheckStatus();

        DebugControl();
    }

    public void OnRaceFinished(RaceManager.RaceSetupData raceSetup, RaceManager.RaceSessionStats stats)
    {

    }

    public void OnResultAnimationFinished(RaceManager.RaceSetupData raceSetup, RaceManager.RaceSessionStats stats)
    {

    }

    public void OnResultScreenActivate(RaceManager.RaceSetupData raceSetup, RaceManager.RaceSessionStats stats)
    {
        bool isDaily = false;
        // Without setup or track data there is nothing to record.
        if (raceSetup == null || raceSetup.track == null)
        {
            return;
        }

        if (raceSetup.track.Type == dailyTrackType)
        {
            isDaily = true;
        }

        if (isDaily == true)
        {
            DailyRaceProgress daily_progress = Singleton<MonsterProfileManager>.Instance.activeProfile.dailyProgression;

            // The first daily result, whether a win or a loss, starts the day timer.
            if (daily_progress.waitingToStart == true)
            {
                MarkDailyRaceStart();
            }

            // A win means first place without a crash. Rewards are looked up for the day after the
            // stored progress.
            if (stats.playerPos == 0 && stats.hasCrashed == false)
            {
                int cashReward = m_RewardCoins.GetReward(daily_progress.progress + 1);
                int primeCashReward = m_RewardGems.GetReward(daily_progress.progress + 1);
                int slotCoinReward = m_RewardSpins.GetReward(daily_progress.progress + 1);

                Singleton<GameManager>.Instance.dailyChallengeReward.m_LabelValueCoin.text = cashReward.ToString();
                Singleton<GameManager>.Instance.dailyChallengeReward.m_LabelValueGems.text = primeCashReward.ToString();
                Singleton<GameManager>.Instance.dailyChallengeReward.m_LabelValueSpins.text = slotCoinReward.ToString();
                Singleton<GameManager>.Instance.dailyChallengeReward.m_OpenClose.Open();

                // Rewards are awarded and the profile saved before DailyPlayed records the win.
                Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardCash(cashReward);
                Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardPremiumCash(primeCashReward);
                Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardSlotCoin(slotCoinReward);
                Singleton<MonsterProfileManager>.Instance.SaveProfile();

                Singleton<MonsterProfileManager>.Instance.activeProfile.dailyProgression.DailyPlayed(true);
            }
            else
            {
                // A crash or any place other than first records the day as not won.
                Singleton<MonsterProfileManager>.Instance.activeProfile.dailyProgression.DailyPlayed(false);
            }
        }
    }
}
}
