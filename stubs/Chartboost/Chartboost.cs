// Stand-in for the Chartboost ads SDK (namespace ChartboostSDK): interstitials and rewarded videos
// per location. Caching an ad always succeeds and keeps it cached until it is shown; showing a
// cached ad displays it on the next frame and ends it on the frame after (a rewarded video is
// watched to the end and completes with its reward, then is dismissed). Showing an ad that is not
// cached fails to load. The events are raised from the frame loop, as the SDK raises them after
// the call that asked for them has returned.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    /// <summary>Where in the game an ad is shown.</summary>
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");

        readonly string m_Name;

        CBLocation(string name)
        {
            m_Name = name;
        }

        public override string ToString()
        {
            return m_Name;
        }
    }

    /// <summary>Why an ad could not be loaded or shown.</summary>
    public enum CBImpressionError
    {
        NoAdFound,
        ImpressionAlreadyVisible
    }

    public static class Chartboost
    {
        // Interstitials
        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation> didClickInterstitial;
        public static event Action<CBLocation> didCloseInterstitial;
        public static event Action<CBLocation> didDismissInterstitial;
        public static event Action<CBLocation> didDisplayInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

        // Rewarded videos
        public static event Action<CBLocation> didCacheRewardedVideo;
        public static event Action<CBLocation> didClickRewardedVideo;
        public static event Action<CBLocation> didCloseRewardedVideo;
        public static event Action<CBLocation> didDismissRewardedVideo;
        public static event Action<CBLocation> didDisplayRewardedVideo;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadRewardedVideo;
        public static event Action<CBLocation, int> didCompleteRewardedVideo;

        /// <summary>Setting of the host/tests: the reward a completed rewarded video carries.</summary>
        public static int rewardedVideoReward = 0;

        static readonly HashSet<CBLocation> s_CachedInterstitials = new HashSet<CBLocation>();
        internal static readonly HashSet<CBLocation> s_CachedRewardedVideos = new HashSet<CBLocation>();
        internal static bool s_AdShowing;

        public static bool hasInterstitial(CBLocation location)
        {
            return s_CachedInterstitials.Contains(location);
        }

        public static void cacheInterstitial(CBLocation location)
        {
            CBDispatcher.Later(() =>
            {
                s_CachedInterstitials.Add(location);
                if (didCacheInterstitial != null) didCacheInterstitial(location);
            });
        }

        public static void showInterstitial(CBLocation location)
        {
            if (!s_CachedInterstitials.Contains(location) || s_AdShowing)
            {
                CBImpressionError error = s_AdShowing ? CBImpressionError.ImpressionAlreadyVisible : CBImpressionError.NoAdFound;
                CBDispatcher.Later(() => { if (didFailToLoadInterstitial != null) didFailToLoadInterstitial(location, error); });
                return;
            }
            s_CachedInterstitials.Remove(location);
            s_AdShowing = true;
            CBDispatcher.Later(() =>
            {
                if (didDisplayInterstitial != null) didDisplayInterstitial(location);
                CBDispatcher.Later(() =>
                {
                    s_AdShowing = false;
                    if (didDismissInterstitial != null) didDismissInterstitial(location);
                });
            });
        }

        internal static void CacheRewardedVideo(CBLocation location)
        {
            CBDispatcher.Later(() =>
            {
                s_CachedRewardedVideos.Add(location);
                if (didCacheRewardedVideo != null) didCacheRewardedVideo(location);
            });
        }

        internal static void ShowRewardedVideo(CBLocation location)
        {
            if (!s_CachedRewardedVideos.Contains(location) || s_AdShowing)
            {
                CBImpressionError error = s_AdShowing ? CBImpressionError.ImpressionAlreadyVisible : CBImpressionError.NoAdFound;
                CBDispatcher.Later(() => { if (didFailToLoadRewardedVideo != null) didFailToLoadRewardedVideo(location, error); });
                return;
            }
            s_CachedRewardedVideos.Remove(location);
            s_AdShowing = true;
            CBDispatcher.Later(() =>
            {
                if (didDisplayRewardedVideo != null) didDisplayRewardedVideo(location);
                CBDispatcher.Later(() =>
                {
                    s_AdShowing = false;
                    if (didCompleteRewardedVideo != null) didCompleteRewardedVideo(location, rewardedVideoReward);
                    if (didDismissRewardedVideo != null) didDismissRewardedVideo(location);
                });
            });
        }
    }

    /// <summary>The rewarded-video calls.</summary>
    public static class CBExternal
    {
        public static bool hasRewardedVideo(CBLocation location)
        {
            return Chartboost.s_CachedRewardedVideos.Contains(location);
        }

        public static void cacheRewardedVideo(CBLocation location)
        {
            Chartboost.CacheRewardedVideo(location);
        }

        public static void showRewardedVideo(CBLocation location)
        {
            Chartboost.ShowRewardedVideo(location);
        }
    }

    /// <summary>Raises the SDK's events from the frame loop (NextFrameDispatcher).</summary>
    internal class CBDispatcher : NextFrameDispatcher<CBDispatcher>
    {
        void OnDestroy()
        {
            // The ads it was to end go with it.
            Chartboost.s_AdShowing = false;
        }
    }
}
