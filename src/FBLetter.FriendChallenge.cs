/*
 * Shows and handles a friend's race challenge message. UserInit builds the title from the tier in
 * the JSON payload, as two digits. Execute accepts the challenge only when the active bike's tier
 * equals the requested tier: it then starts the challenge, closes the letter box and deletes the
 * message, and DeleteCallBack ends execution. On a tier mismatch it shows a message box and ends
 * execution without deleting the message.
 */
using UnityEngine;

using Boomlagoon.JSON;

public class FBFriendChallenge : FBLetter
{
	public override void UserInit ()
	{
		JSONObject jsonMessage = JSONObject.Parse(message.msgData);
		if (jsonMessage != null)
		{

			labelTitle.text = MonsterUtility.Localize("Menus/loc_msgbox_friendchallenge_request_title");
			JSONValue jsonTier = jsonMessage.GetValue("tier");
			if (jsonTier != null)
			{
				// The tier arrives as a JSON number, so it is rounded to an int before formatting;
				// tier 3 shows as 03.
				int tier = Mathf.RoundToInt((float)jsonTier.Number);
				labelTitle.text += " - " + MonsterUtility.Localize("Menus/loc_tier") + tier.ToString("D2");
			}
		}

		if (friend != null)
		{
			labelSubtitle.text = friend.shortname + " " + MonsterUtility.Localize("Menus/loc_msgbox_friendchallenge_request_desc");
		}
	}
	
	public override void Execute ()
	{
		// While a challenge is already active, nothing happens and OnExecuteEnd is not called.
		if (!RaceManager.Instance.challengeActive)
		{
			JSONObject jsonMessage = JSONObject.Parse(message.msgData);
			string challengerID = jsonMessage.GetValue("playerID").Str;
			int requestTier = Mathf.RoundToInt((float)jsonMessage.GetValue("tier").Number);
			string chalType = jsonMessage.GetValue("type").Str;

			Entity_Bike_Basic_Info.BikeElement currentBike =  GameManager.Instance.playerBikeData.bikeDictionary[MonsterProfileManager.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile().vehicleName];
			int currentBikeTier = Mathf.RoundToInt((float)currentBike.Tier);
			// For a bike of tier 5 this builds "Tier05", the form passed to ActivateChallenge.
			string currentTierString = "Tier" + currentBikeTier.ToString("D2");

			if (currentBikeTier == requestTier)
			{
				RaceManager.Instance.ActivateChallenge(challengerID, message.fromID, currentTierString, chalType);

				// close letterbox only if challenge is accepted
				FBLetterBox.Instance.openClose.Close();

				// Delete Msg
				FB.API("/" + message.msgIDs[0], Facebook.HttpMethod.DELETE, DeleteCallBack);
			}
			else
			{
				GameManager.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_friendchallenge_biketier");
				GameManager.Instance.simpleMessageBox.openClose.Open();

				// A rejected challenge leaves the message in place, so it can be executed again
				// after switching bikes.
				FBLetterBox.Instance.OnExecuteEnd();
			}
		}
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
