/*
 * Shows the outcome of a friend challenge. UserInit reads the tier and the challengerwon flag from
 * the payload, and only does so when the friend is known. Execute opens the result box with a win
 * or loss view for that friend and deletes the message, and DeleteCallBack then ends execution.
 */
using UnityEngine;

using Boomlagoon.JSON;

public class FBFriendChallengeResult : FBLetter
{
	/// <summary>
	/// Stays false unless UserInit found both the friend and a parsable payload.
	/// </summary>
	bool iwon = false;

	public override void UserInit ()
	{
		JSONObject jsonMessage = JSONObject.Parse(message.msgData);
		if (friend != null && jsonMessage != null)
		{
			labelTitle.text = MonsterUtility.Localize("Menus/loc_msgbox_friendchallenge_result_title");
			JSONValue jsonTier = jsonMessage.GetValue("tier");
			if (jsonTier != null)
			{
				int tier = Mathf.RoundToInt((float)jsonTier.Number);
				labelTitle.text += " - " + MonsterUtility.Localize("Menus/loc_tier") + tier.ToString("D2");
			}

			iwon = jsonMessage.GetBoolean("challengerwon");
			labelSubtitle.text = MonsterUtility.Localize("Menus/loc_msgbox_friendchallenge_result_desc");
		}
	}
	
	public override void Execute ()
	{
		// Without a known friend no box is shown, but the message is still deleted.
		if (friend != null)
		{
			GameManager.Instance.friendChallengeMessageBox.openClose.Open();
			if (iwon)
			{
				GameManager.Instance.friendChallengeMessageBox.ShowChallengerWin(friend.shortname);
			}
			else
			{
				GameManager.Instance.friendChallengeMessageBox.ShowChallengerLoose(friend.shortname);
			}
		}

		// Delete Msg
		FB.API("/" + message.msgIDs[0], Facebook.HttpMethod.DELETE, DeleteCallBack);
	}

	public void DeleteCallBack(FBResult result)
	{
		if(!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogError(result.Error);
		}
		FBLetterBox.Instance.OnExecuteEnd();
	}
}
