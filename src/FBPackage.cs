/*
 * Letter for a fuel gift. UserInit puts the sender's short name before a localized gift text.
 * Execute adds 2 fuel, saves the profile, deletes the request holding the first merged id and logs
 * the acceptance. DeleteCallBack then calls FBLetterBox.OnExecuteEnd to reload the inbox.
 */
using UnityEngine;
using Facebook.MiniJSON;

public class FBPackage : FBLetter
{

    public override void UserInit()
    {
        if (friend != null)
        {
            labelSubtitle.text = friend.shortname + MonsterUtility.Localize("Facebook/loc_fuel_gift"); 
        }
    }

    public override void Execute()
    {
        // At or above the maximum, nothing is added or deleted, so the gift stays in the inbox for
        // later.
        if (MonsterProfileManager.Instance.activeProfile.economy.currentFuel >= MonsterFuelManager.Instance.maxFuel)
        {
            GameManager.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("General/loc_fuel_full"); 
            GameManager.Instance.simpleMessageBox.openClose.Open();
            FBLetterBox.Instance.OnExecuteEnd();
        }
        else
        {
            MonsterProfileManager.Instance.activeProfile.economy.AddFuel ( 2, MonsterFuelManager.Instance.maxFuel, false );
            MonsterProfileManager.Instance.SaveProfile ();
            FB.API("/" + message.msgIDs[0], Facebook.HttpMethod.DELETE, DeleteCallBack);
            MainAnalytics.Log ("FuelConfirmAccepted", null, false);
        }
    }

    public void DeleteCallBack(FBResult result)
    {
        if (!string.IsNullOrEmpty(result.Error))
        {
            Debug.LogError(result.Error);
        }
        // The inbox reloads and the busy screen opened by OnAccept closes on success or error.
        FBLetterBox.Instance.OnExecuteEnd();
    }
}
