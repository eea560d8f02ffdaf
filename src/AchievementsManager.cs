/*
 * Opens the Google Play achievements screen only after SocialManager reports a valid session, and
 * unlocks achievements by translating game ids to platform ids through the assigned importer.
 */
using UnityEngine;
using System.Collections;

public class AchievementsManager : Singleton<AchievementsManager>
{
	public AchievementsImporter importer = null;

	private IEnumerator ValidateAndOpen()
	{
		Singleton<SocialManager>.Instance.TriggerValidate();
		
		// Polls once per frame until validation is no longer busy; an invalid result ends the
		// coroutine without showing the UI.
		while ( Singleton<SocialManager>.Instance.Busy )
		{
			yield return new WaitForEndOfFrame();
		}
		
		if ( !Singleton<SocialManager>.Instance.IsValid() )
			yield break;

		SA_Singleton<GooglePlayManager>.instance.ShowAchievementsUI();
	}
	
	public void TriggerValidateAndOpen()
	{
		StartCoroutine(ValidateAndOpen());
	}
	
	public void UnlockAchievement( string gameid )
	{
		if ( !Singleton<SocialManager>.Instance.IsValid() )
			return;

		string platformid = importer.GetNativeAchievementID(gameid);
		
		if ( !string.IsNullOrEmpty(platformid) )
		{
			SA_Singleton<GooglePlayManager>.instance.UnlockAchievementById(platformid);
		}
		
		Debug.Log("[ACH] Unlocking: " + gameid + " PlatformID: " + platformid);
	}
}
