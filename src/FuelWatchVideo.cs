using System;
using System.Collections.Generic;
using UnityEngine;

#if CHARTBOOST_INSTALLED
using ChartboostSDK;
#endif

public class FuelWatchVideo : MonoBehaviour
{
    OBRIFEN.GameSettings.SettingsGroup settings = new OBRIFEN.GameSettings.SettingsGroup("Fuel Settings");
    static OBRIFEN.GameSettings.Alias sRewardVideo = new OBRIFEN.GameSettings.Alias("VideoReward");
    
    bool triggerRewardVideo = false;

    private bool m_MusicMuted;
    
#if CHARTBOOST_INSTALLED

    void OnEnable()
    {
        //Ad call backs
        Chartboost.didFailToLoadRewardedVideo += didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo += didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo += didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo += didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo += didCacheRewardedVideo;
        Chartboost.didCompleteRewardedVideo += didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo += didDisplayRewardedVideo;
    }
    
    void OnDisable() {
        
        Chartboost.didFailToLoadRewardedVideo -= didFailToLoadRewardedVideo;
        Chartboost.didDismissRewardedVideo -= didDismissRewardedVideo;
        Chartboost.didCloseRewardedVideo -= didCloseRewardedVideo;
        Chartboost.didClickRewardedVideo -= didClickRewardedVideo;
        Chartboost.didCacheRewardedVideo -= didCacheRewardedVideo;
        Chartboost.didCompleteRewardedVideo -= didCompleteRewardedVideo;
        Chartboost.didDisplayRewardedVideo -= didDisplayRewardedVideo;
    }

    void didFailToLoadRewardedVideo(CBLocation location, CBImpressionError error)
    {
        Debug.Log("didFailToLoadRewardedVideo");

        triggerRewardVideo = false;
    }

    void didDismissRewardedVideo(CBLocation location)
    {
        Debug.Log("didDismissRewardedVideo");

        OnVideoCloseCleanup();
        
        Dictionary<string, string> analyticsArguments = new Dictionary<string, string>();
        analyticsArguments["Action"] = "dismiss";
        MainAnalytics.Log("FuelVideoEnd", analyticsArguments);
    }

    void didCloseRewardedVideo(CBLocation location)
    {
        Debug.Log("didCloseRewardedVideo");

        OnVideoCloseCleanup();

        Dictionary<string, string> analyticsArguments = new Dictionary<string, string>();
        analyticsArguments["Action"] = "close";
        MainAnalytics.Log("FuelVideoEnd", analyticsArguments);
    }

    void didClickRewardedVideo(CBLocation location) {
        Debug.Log("didClickRewardedVideo");

        OnVideoCloseCleanup();

        Dictionary<string, string> analyticsArguments = new Dictionary<string, string>();
        analyticsArguments["Action"] = "click";
        MainAnalytics.Log("FuelVideoEnd", analyticsArguments);
    }

    void didCacheRewardedVideo(CBLocation location)
    {
        Debug.Log("didCacheRewardedVideo");
    }

    void didCompleteRewardedVideo(CBLocation location, int reward)
    {
        Debug.Log("didCompleteRewardedVideo");

        if (triggerRewardVideo) {
            GiveReward();
            OnVideoCloseCleanup();
        }

        Singleton<GameManager>.Instance.simpleBusyScreen.Close();
        
        Dictionary<string, string> analyticsArguments = new Dictionary<string, string>();
        analyticsArguments["Action"] = "complete";
        MainAnalytics.Log("FuelVideoEnd", analyticsArguments);
    }

    void didDisplayRewardedVideo(CBLocation location) {
        Debug.Log("didDisplayRewardedVideo");
    }

    void OnVideoCloseCleanup()
    {
        triggerRewardVideo = false;
        Singleton<MonsterAudioManager>.Instance.Music.Mute(m_MusicMuted);

        Singleton<GameManager>.Instance.simpleBusyScreen.Close();
}


#endif

    /// <summary>
    /// Cache the rewarded video See once it has been viewed
    /// </summary>
    public void CacheRewardVideo ()
    {
        Debug.Log("CacheRewardVideo");

        #if CHARTBOOST_INSTALLED
        CBExternal.cacheRewardedVideo(CBLocation.Default);
        #endif
    }

    /// <summary>
    /// Trigger RewardVideo, will first cache a reward video and then call the reward video
    /// </summary>
    public void TriggerRewardVideo()
    {
        #if CHARTBOOST_INSTALLED

        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.currentFuel >=
            Singleton<MonsterFuelManager>.Instance.maxFuel)
        {
            Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_fuel_full");
            Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
            
            return;
        }

        if (CBExternal.hasRewardedVideo(CBLocation.Default)) {
            Debug.Log("TriggerRewardVideo");

            triggerRewardVideo = true;
            // Bring up the busy screen until the video is done playing
            Singleton<GameManager>.Instance.simpleBusyScreen.Open();

            CBExternal.showRewardedVideo(CBLocation.Default);

            m_MusicMuted = Singleton<MonsterAudioManager>.Instance.Music.IsMuted();
            Singleton<MonsterAudioManager>.Instance.Music.Mute(true);

            MainAnalytics.Log("FuelVideoTriggered");
        }
        #endif
    }

    private void GiveReward()
    {
        Debug.Log("GiveReward");

        Singleton<MonsterFuelManager>.Instance.AddFuel( settings.GetInt( sRewardVideo ), false );

        Singleton<MonsterProfileManager>.Instance.SaveProfile();
    }

	// Update is called once per frame
	void Update () {
        OBRIFEN.GameSettings.Check( settings );
    }
}
