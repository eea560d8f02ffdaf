/*
 * Shows the result of a friend challenge and lets the player post it to their Facebook feed. A
 * Show method fills the labels and records the opponent and a Mode. OnShare then runs a coroutine
 * that checks the connection, builds a first-person post from that Mode, posts it when logged in,
 * closes the box and logs an analytics event.
 */
using System;
using System.Collections;
using Facebook;
using UnityEngine;

public class FriendChallengeMessageBox : Singleton<FriendChallengeMessageBox> 
{
	/// <summary>
	/// The result last shown. None means no Show method has run since Awake, and OnReallyShare then
	/// builds no post body.
	/// </summary>
	private enum Mode
	{
		None,
		ChallengeeWon,
		ChallengeeLost,
		ChallengerWon,
		ChallengerLost
	}
	
	public UIButton ButtonAccept;
	public UIButton ButtonClose;
	
	public OpenClose openClose;
	
	public UILabel labelTitle;
	public UILabel labelBody;

	Mode mode;
	
	/// <summary>
	/// Opponent name set by the Show methods and reused in the shared post text.
	/// </summary>
	string againstWho;
	
	public override void Awake()
	{
		base.Awake();
		mode = Mode.None;
	}
	
	public void OnEnable()
	{	
		Singleton<TELRONEXManager>.Instance.StartCoroutine("TestInternetConnection", false);
	}
	
	/// <summary>
	/// The challengee and challenger variants show the same localized text and differ only in the
	/// Mode they record, which is also the value sent to analytics.
	/// </summary>
	public void ShowChallengeeWin(string against)
	{	
		againstWho = against;
		labelTitle.text = MonsterUtility.Localize("Facebook/loc_challenge_won");
		labelBody.text = MonsterUtility.Localize("Facebook/loc_you_won_against") + againstWho + MonsterUtility.Localize("Facebook/loc_you_won_against2");
		mode = Mode.ChallengeeWon;
	}
	
	public void ShowChallengeeLoose(string against)
	{
		againstWho = against;
		labelTitle.text = MonsterUtility.Localize("Facebook/loc_challenge_lost");
		labelBody.text = MonsterUtility.Localize("Facebook/loc_you_lost_against") + against + MonsterUtility.Localize("Facebook/loc_you_lost_against2");
		mode = Mode.ChallengeeLost;
	}
	
	public void ShowChallengerWin(string against)
	{
		againstWho = against;
		labelTitle.text = MonsterUtility.Localize("Facebook/loc_challenge_won");
		labelBody.text = MonsterUtility.Localize("Facebook/loc_you_won_against") + againstWho + MonsterUtility.Localize("Facebook/loc_you_won_against2");
		mode = Mode.ChallengerWon;
	}
	
	public void ShowChallengerLoose(string against)
	{
		againstWho = against;
		labelTitle.text = MonsterUtility.Localize("Facebook/loc_challenge_lost");
		labelBody.text = MonsterUtility.Localize("Facebook/loc_you_lost_against") + against + MonsterUtility.Localize("Facebook/loc_you_lost_against2");
		mode = Mode.ChallengerLost;
	}
	
	IEnumerator OnReallyShare ()
	{
		// Waits for the connection test to finish before reading m_HasInternetConnection. With no
		// connection nothing is posted, the box stays open and no analytics event is logged.
		yield return Singleton<TELRONEXManager>.Instance.StartCoroutine("TestInternetConnection", true);
		
		if(Singleton<TELRONEXManager>.Instance.m_HasInternetConnection)
		{
			string body = string.Empty;
			
			switch(mode)
			{
			case Mode.ChallengeeWon:
			case Mode.ChallengerWon:
				body = MonsterUtility.Localize("Facebook/loc_I_won_against") + againstWho + MonsterUtility.Localize("Facebook/loc_I_won_against2");
				break;
			case Mode.ChallengeeLost:
			case Mode.ChallengerLost:
				body = MonsterUtility.Localize("Facebook/loc_I_lost_against") + againstWho + MonsterUtility.Localize("Facebook/loc_I_lost_against2");
				break;
			}
			
			// The body stays empty when mode is None, so nothing is posted in that case, though
			// the box still closes and the event is logged.
			if (FB.IsLoggedIn && !string.IsNullOrEmpty(body))
			{
				string bodyMsg = body;
				FacebookDelegate callback = postingCallback;
				FB.Feed(string.Empty, // to 
					            "http://apps.facebook.com/"+FB.AppId, // link
					            MonsterUtility.Localize("Facebook/loc_challenge_result"), // subject
					            string.Empty, // LINK CAPTION
					            bodyMsg, // body
					            string.Empty, // image
					            string.Empty, // source
					            string.Empty, // action name
					            string.Empty, // action link
					            string.Empty, // reference
					            null,
					            callback);

				// Input stays blocked until postingCallback runs, which hides the overlay again
				// whether or not the post failed.
				if (Singleton<GameManager>.Instance.blockInputOverlay != null)
					Singleton<GameManager>.Instance.blockInputOverlay.SetActive(true);
			}
			
			openClose.Close();
			
			var analData = new System.Collections.Generic.Dictionary<string,string>();
			analData["Mode"] = mode.ToString();
			MainAnalytics.Log("FriendChallengeResultShared", analData, false);
		}
		yield return null;
	}
	
	public void OnShare ()
	{
		StartCoroutine("OnReallyShare");
	}
	
	public void postingCallback(FBResult res)
	{
		if (Singleton<GameManager>.Instance.blockInputOverlay != null)
			Singleton<GameManager>.Instance.blockInputOverlay.SetActive(false);

		if (!String.IsNullOrEmpty(res.Error))
		{
			// Error handling
			Debug.LogError(res.Error);
		}
	}
}
