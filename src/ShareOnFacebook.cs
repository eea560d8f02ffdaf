/*
 * Posts a localized brag story to the player's Facebook feed once the service has validated the
 * Facebook account, and logs any error the feed call returns.
 */
using UnityEngine;
using System.Collections;



public class ShareOnFacebook : MonoBehaviour
{
	private IEnumerator ReallyShare()
	{
        // Waits for validation to finish; if the account is still not valid afterwards, nothing is
        // posted.
        yield return TELRONEXManager.Instance.StartCoroutine(TELRONEXManager.Instance.Validate(TELRONEXManager.ValidationAttributes.FacebookAccount, true, false, true, "ReallyShare"));
        if (TELRONEXManager.Instance.IsValid(TELRONEXManager.ValidationAttributes.FacebookAccount))
        {
            string	link	    = MonsterUtility.Localize("Facebook/loc_feed_link");
			FB.Feed(string.Empty, "http://apps.facebook.com/" + FB.AppId + "/?challenge_brag=" + FB.UserId, MonsterUtility.Localize("Facebook/loc_feed_link_name"), link, MonsterUtility.Localize("Facebook/loc_feed_Description"), "https://www.studio.example/monsters-fb/FbYouWin.jpg", string.Empty, string.Empty, string.Empty, string.Empty, null, ShareCallback);
		}
	}
	
	public void Share()
	{
		StartCoroutine("ReallyShare");	
	}
	
	public void ShareCallback(FBResult res)
	{
		if (!string.IsNullOrEmpty(res.Error))
		{
			Debug.LogError(res.Error);
		}
	}
}
