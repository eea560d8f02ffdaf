/*
 * Shows Chartboost interstitials at the default location and counts what users do with them.
 * Update requests a cached interstitial on a timer, except during the race finish states, and also
 * advances a separate timer that ShowAddObeyTimer checks before showing. The location string
 * passed when an ad is shown is kept in m_Location. The click, close and dismiss callbacks reuse
 * it for analytics and for the per-location counters in m_AddInfo. The callbacks are subscribed in
 * OnEnable and removed in OnDisable.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using ChartboostSDK;

public class AddsManager : Singleton<AddsManager>
{
	public enum AddCloseAction
	{
		Clicked,
		Closed,
		Dissmissed
	}
	
	public class AddInfo
	{
		public int clicked = 0;
		public int closed = 0;
		public int dissmissed = 0;
	}
	
	OBRIFEN.GameSettings.SettingsGroup m_Settings = new OBRIFEN.GameSettings.SettingsGroup("Add Settings");
	static OBRIFEN.GameSettings.Alias m_CacheTime = new OBRIFEN.GameSettings.Alias("CacheTime");
	static OBRIFEN.GameSettings.Alias m_AddTime = new OBRIFEN.GameSettings.Alias("AddTime");
	
	float m_CacheTimer;
	float m_AddTimer;
	
	// Analytics
	string m_Location;
	
	/// <summary>
	/// Counts, per analytics location, how often a shown interstitial was clicked, closed or
	/// dismissed.
	/// </summary>
	public Dictionary<string,AddInfo> m_AddInfo = new Dictionary<string, AddInfo>();
	
	/// <summary>
	/// Creates the counter record for a location on first use, then increments the field matching
	/// the action; for example, two closes at one location give closed = 2.
	/// </summary>
	void AddAddInfo(string locationid, AddCloseAction aca)
	{
		AddInfo info = null;
		if ( !m_AddInfo.TryGetValue(locationid, out info) )
		{
			info = new AddInfo();
			m_AddInfo.Add(locationid, info);
		}
		
		switch ( aca )
		{
			case AddCloseAction.Clicked:
				info.clicked ++;
				break;
			case AddCloseAction.Closed:
				info.closed ++;
				break;
			case AddCloseAction.Dissmissed:
				info.dissmissed ++;
				break;
		}
	}
	
#region chartboost stuff
	void OnEnable()
	{
		Chartboost.didCacheInterstitial += didCacheInterstitial;
		Chartboost.didClickInterstitial += didClickInterstitial;
		Chartboost.didCloseInterstitial += didCloseInterstitial;
		Chartboost.didDismissInterstitial += didDismissInterstitial;
		Chartboost.didDisplayInterstitial += didDisplayInterstitial;
		Chartboost.didFailToLoadInterstitial += didFailToLoadInterstitial;
		
		// Each enable starts both timers from zero and clears the guard used by CacheAndShowAd.
		m_CacheTimer = 0.0f;
		m_AddTimer = 0.0f;

		m_CacheAndShowAdRunning = false;
	}

	void OnDisable()
	{
		Chartboost.didCacheInterstitial -= didCacheInterstitial;
		Chartboost.didClickInterstitial -= didClickInterstitial;
		Chartboost.didCloseInterstitial -= didCloseInterstitial;
		Chartboost.didDismissInterstitial -= didDismissInterstitial;
		Chartboost.didDisplayInterstitial -= didDisplayInterstitial;
		Chartboost.didFailToLoadInterstitial -= didFailToLoadInterstitial;
	}

	void _CacheInterstitial()
	{
		// chartboost integration
		if (!ChartboostSDK.Chartboost.hasInterstitial(CBLocation.Default))
		{
			ChartboostSDK.Chartboost.cacheInterstitial(CBLocation.Default);
		}
	}
	
	void didCacheInterstitial( CBLocation location )
	{
		Debug.Log("[CB] didCacheInterstitial");
	}
	
	void didClickInterstitial( CBLocation location )
	{
		Debug.Log("didClickInterstitial");
		
		Singleton<GameManager>.Instance.simpleBusyScreen.Close();
		
		Dictionary<string, string> analyticsData = new Dictionary<string, string>();
		analyticsData["Location"] = m_Location;
		MainAnalytics.Log("ChartBoost Click", analyticsData );
		
		AddAddInfo(m_Location, AddCloseAction.Clicked);
	}
	
	void didCloseInterstitial( CBLocation location )
	{
		Debug.Log("[CB] didCloseInterstitial");
		
		Singleton<GameManager>.Instance.simpleBusyScreen.Close();
		
		Dictionary<string, string> analyticsData = new Dictionary<string, string>();
		analyticsData["Location"] = m_Location;
		MainAnalytics.Log("ChartBoost Close", analyticsData );
		
		AddAddInfo(m_Location, AddCloseAction.Closed);
	}
	
	void didDismissInterstitial( CBLocation location )
	{
		Debug.Log("[CB] didDismissInterstitial");
		
		Singleton<GameManager>.Instance.simpleBusyScreen.Close();
		
		Dictionary<string, string> analyticsData = new Dictionary<string, string>();
		analyticsData["Location"] = m_Location;
		MainAnalytics.Log("ChartBoost Dismiss", analyticsData );
		
		AddAddInfo(m_Location, AddCloseAction.Dissmissed);
	}
	
	void didDisplayInterstitial( CBLocation location )
	{
		Debug.Log("[CB] didDisplayInterstitial");
		// The busy screen opened here is closed again by the click, close and dismiss handlers.
		Singleton<GameManager>.Instance.simpleBusyScreen.Open();
	}
	
	void didFailToLoadInterstitial( CBLocation location, CBImpressionError error )
	{
		Debug.Log("[CB] didFailToLoadInterstitial");
	}
	

	
	void Update()
	{
		// check if still in valid state to cache next add
		OBRIFEN.GameSettings.Check(m_Settings);
		float cacheTimer = m_Settings.GetFloat(m_CacheTime);
		
		// The timer keeps growing during FinishLine, Outro and OutroDone. Once it is above
		// CacheTime, a cache request is made on the first frame outside those states. With
		// CacheTime 30, requests otherwise come roughly every 30 seconds.
		m_CacheTimer += Time.deltaTime;
		if (Singleton<RaceManager>.Instance.raceState == RaceManager.RaceState.FinishLine ||
		    Singleton<RaceManager>.Instance.raceState == RaceManager.RaceState.Outro ||
		    Singleton<RaceManager>.Instance.raceState == RaceManager.RaceState.OutroDone)
		{
			// don't cache
		}
		else
		{
			if (m_CacheTimer>cacheTimer)
			{
				m_CacheTimer = 0.0f;
				_CacheInterstitial();
			}
		}
		
		m_AddTimer += Time.deltaTime;
	}
	
	void _ShowAddForce(string location)
	{
		// When no interstitial is cached, nothing is shown and m_Location is left unchanged.
		bool hasadd = ChartboostSDK.Chartboost.hasInterstitial( CBLocation.Default );
		
		Debug.Log("[CB] hasadd: " + hasadd.ToString() );
		
		if (hasadd)
		{
			ChartboostSDK.Chartboost.showInterstitial( CBLocation.Default );
			m_Location = location;
			
			Debug.Log("[CB] showadd: " + m_Location );
		}
	}
	
	public void ShowAddForce( string location )
	{
		_ShowAddForce(location);
	}
	
	public void ShowAddObeyTimer( string location )
	{
		// check if add timer has elapsed
		float addTimer = m_Settings.GetFloat(m_AddTime);
		if ( m_AddTimer < addTimer)
			return;
		
		// The timer restarts even if no interstitial turns out to be available, so the next
		// attempt again waits the full AddTime.
		m_AddTimer = 0.0f;
		
		_ShowAddForce(location);
	}
	
	bool m_CacheAndShowAdRunning = false;
	
	public void CacheAndShowAd(string location)
	{
		// Only one caching coroutine runs at a time; calls made while it waits are ignored and
		// their location is dropped.
		if ( m_CacheAndShowAdRunning )
			return;

		StartCoroutine( _CacheAndShowAd(location) );
	}
	
	IEnumerator _CacheAndShowAd(string location)
	{
		m_CacheAndShowAdRunning = true;
		
		Debug.Log("[CB] CacheAndShowAd");
		bool hasadd = ChartboostSDK.Chartboost.hasInterstitial( CBLocation.Default );
		if (!hasadd)
		{
			ChartboostSDK.Chartboost.cacheInterstitial( CBLocation.Default );
		}
		
		// Checks again once per frame until an interstitial is reported cached, then shows it with
		// this call's location.
		while(!hasadd)
		{
			yield return null;
			hasadd = ChartboostSDK.Chartboost.hasInterstitial( CBLocation.Default );
		}
		
		_ShowAddForce(location);

		m_CacheAndShowAdRunning = false;
	}
#endregion
}
