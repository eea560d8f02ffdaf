/*
 * Answers a friend's fuel request. Execute sends a FuelConfirm app request back to the sender, the
 * sent callback then deletes the original message, and the delete callback tells the letter box
 * that execution has ended.
 */
using UnityEngine;

using Boomlagoon.JSON;

public class FBAsk : FBLetter
{
	public override void UserInit ()
	{
		if (friend != null)
		{
			labelSubtitle.text = friend.shortname + MonsterUtility.Localize("Facebook/loc_fuelreq_asking");
		}
	}

	public override void Execute ()
	{
		base.Execute ();
		
		// Only the sender of the asking message receives the reply.
		string [] selectedRecipients = { message.fromID };
		
		JSONObject jsonQuery = new JSONObject();
		jsonQuery.Add("version", (double) MessageVersion);
		
		FB.AppRequest( 
			"FuelConfirm",
			Facebook.OGActionType.Send, 
			GameManager.Instance.FacebookObjectGas, 
			selectedRecipients, 
			jsonQuery.ToString(), 
			MonsterUtility.Localize("Facebook/loc_fuelreq_reply_text"), 
			SentCallBack);

		MainAnalytics.Log("FuelConfirmSent");
	}

	public void SentCallBack (FBResult result)
	{
		// Errors are only logged, and deletion of the message is attempted whether or not sending
		// succeeded.
		if (!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogError(result.Error);
		}

		// Delete the Msg
		FB.API("/" + message.msgIDs[0], Facebook.HttpMethod.DELETE, DeleteCallBack);
	}

	public void DeleteCallBack(FBResult result)
	{
		if(!string.IsNullOrEmpty(result.Error))
		{
			Debug.LogError(result.Error);
		}
		FBLetterBox.Instance.OnExecuteEnd ();            
	}
}
