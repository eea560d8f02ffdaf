// Analytics and ads: MainAnalytics events reach the Flurry stand-in; interstitials are
// cached and shown on AddsManager's timers (the "Add Settings" of the game settings), and not
// cached in the race's finish states.
using System.Collections.Generic;
using System.Linq;
using ChartboostSDK;
using UnityEngine;
using Xunit;

public class AnalyticsAdsTests : GameTest
{
    /// <summary>
    /// The logged list keeps growing across boots, so tests take its count before Boot and read
    /// only the events after it.
    /// </summary>
    static IEnumerable<FlurryAnalytics.LoggedEvent> EventsSince(int count)
    {
        return FlurryAnalytics.Instance().loggedEvents.Skip(count);
    }

    [Fact]
    public void TheBootAdIsShownAndScreensAndAdsAreLogged()
    {
        int before = FlurryAnalytics.Instance().loggedEvents.Count;
        Boot();
        var events = EventsSince(before).ToList();
        // The Start event is timed and stays open while the start screen shows.
        FlurryAnalytics.LoggedEvent start = events.Single(e => e.name == "Start");
        Assert.True(start.timed);
        Assert.False(start.ended);
        Assert.Equal("GameBootup", events.Single(e => e.name == "ChartBoost Dismiss").parameters["Location"]);
        // The boot ad was shown and dismissed once.
        Assert.Equal(1, Singleton<AddsManager>.Instance.m_AddInfo["GameBootup"].dissmissed);
        Assert.False(Obj("Game/UI/BusyScreen").activeSelf);

        Run("send Game/UI/Menu/Start/Options OnClick");
        // Leaving the start screen ends the Start event, and the next screen's event is timed as
        // well.
        Assert.True(start.ended);
        Assert.True(EventsSince(before).Last(e => e.name != "Start").timed);

        Run("new Test/Button AnalyticsEvent", "set Test/Button AnalyticsEvent logName ShareTapped", "call Test/Button AnalyticsEvent LogEvent");
        // AnalyticsEvent logs an untimed event under its logName.
        Assert.False(EventsSince(before).Last().timed);
        Assert.Equal("ShareTapped", EventsSince(before).Last().name);
    }

    /// <summary>The "Add Settings" of the game settings: seconds between caches and between ads.</summary>
    static void AdSettings(float cacheTime, float addTime)
    {
        var group = OBRIFEN.GameSettings.registeredSettingsGroups["Add Settings"].settings;
        group["CacheTime"].fvalue = cacheTime;
        group["AddTime"].fvalue = addTime;
    }

    [Fact]
    public void AdsAreCachedAndShownOnlyWhenTheirTimersHaveRun()
    {
        Boot();
        AddsManager ads = Singleton<AddsManager>.Instance;
        // Cache every 2 seconds, ads every 4: nothing is cached after 0.5 seconds, but there is
        // one after 1.5.
        AdSettings(2, 4);
        Assert.False(Chartboost.hasInterstitial(CBLocation.Default));
        Run("wait 0.5");
        Assert.False(Chartboost.hasInterstitial(CBLocation.Default));
        Run("wait 1");
        Assert.True(Chartboost.hasInterstitial(CBLocation.Default));

        ads.ShowAddObeyTimer("RaceSelectionScreen");
        Run("wait 0.1");
        // Too early for this location: no entry is made for it.
        Assert.False(ads.m_AddInfo.ContainsKey("RaceSelectionScreen"));
        Run("wait 1.5");
        ads.ShowAddObeyTimer("RaceSelectionScreen");
        // Two calls in a row give only one dismissal, because the second falls inside the ad timer
        // again.
        ads.ShowAddObeyTimer("RaceSelectionScreen");
        Run("wait 0.1");
        Assert.Equal(1, ads.m_AddInfo["RaceSelectionScreen"].dissmissed);
    }

    [Fact]
    public void NoAdIsCachedInTheRaceFinishStates()
    {
        Boot();
        AdSettings(0.5f, 180);
        // With a 0.5 second cache time, 0.6 seconds in each finish state still caches nothing;
        // back in Inactive one is cached within 0.1.
        foreach (RaceManager.RaceState state in new[] { RaceManager.RaceState.FinishLine, RaceManager.RaceState.Outro, RaceManager.RaceState.OutroDone })
        {
            Singleton<RaceManager>.Instance.raceState = state;
            Run("wait 0.6");
            Assert.False(Chartboost.hasInterstitial(CBLocation.Default));
        }
        Singleton<RaceManager>.Instance.raceState = RaceManager.RaceState.Inactive;
        Run("wait 0.1");
        Assert.True(Chartboost.hasInterstitial(CBLocation.Default));
    }
}
