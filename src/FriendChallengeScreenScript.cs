/*
 * Turns the friend picker into a challenge sender. It overrides the base send coroutine so that,
 * after an internet check, the selected friends get an app request whose JSON payload carries the
 * message version, the player's ID, the last played tier number and the type Friend.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Boomlagoon.JSON;

public class FriendChallengeScreenScript : SelectFriendsScreen
{
	protected override IEnumerator ReallyRunAllSelected()
	{
		// Start coroutine to check internet connection.
        yield return TELRONEXManager.Instance.StartCoroutine("TestInternetConnection", true);
        if (TELRONEXManager.Instance.m_HasInternetConnection)
        {

			string friendlyid = MonsterProfileManager.Instance.activeProfile.gameProgression.lastPlayedTier + "Friend";

			// make sure player is on the leaderboard.
			LeaderboardData ld = null;
			// A cached board showing the player with a negative value means the player has no
			// posted score yet. A message then asks for one and nothing is sent; busy is reset so
			// the button works again. If the board is not cached, this check is skipped.
			if(RaceLeaderboard.Instance.leaderboardData.TryGetValue(friendlyid,out ld) && ld.myEntry.value < 0) {
			GameManager.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_post_score_to_challenge");
        	GameManager.Instance.simpleMessageBox.openClose.Open();
				busy = false;
				yield break;
			}

			if (uiSelectedFriends.Count!= 0) {
    			JSONObject dictData = new JSONObject();
    			dictData.Add("version",FBLetter.MessageVersion);
    			dictData.Add("playerID",TELRONEXManager.Instance.m_TELRONEXCookie.m_PlayerID);
				dictData.Add("tier",MonsterProfileManager.Instance.activeProfile.gameProgression.lastPlayedTierNum);
				dictData.Add("type","Friend");


				// send
				FB.AppRequest("ChallengeRequest",
				Facebook.OGActionType.AskFor,
				GameManager.Instance.FacebookObjectChallenge,
				uiSelectedFriends.ToArray(),
				dictData.ToString(),
				MonsterUtility.Localize("Facebook/loc_challengeyou_msg"), RequestCallback);

				// track it!
				MainAnalytics.Log("FriendChallengeRequestSent");

			}

			// With a connection the screen closes even when no friend is selected, and busy is
			// cleared on every path so RunAllSelected can run again.
			if (openClose != null) {
				openClose.Close();
			}
		}
		busy = false;
	}

    private void RequestCallback(FBResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError(result.Error);
        }		
	}    
}
