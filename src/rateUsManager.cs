/*
 * Decides when to show the store rating dialog and records the answer. A per-device counter in the
 * active profile's rate-us data counts calls, and the dialog opens on the call that reaches
 * remindValueLoop, with the Amazon or Google Play link depending on the build. The dialog's result
 * marks the device as rated or declined, which stops further prompts, or resets the counter for
 * another round.
 */
using UnityEngine;

public class RateUsManager : Singleton<RateUsManager>
{
    public string rateUrlGooglePlay = "market://details?id=com.example.app";

    public string rateUrlAmazon = "amzn://apps/android?asin=YOUR_ASIN";
    public long remindValueLoop = 3;

    /// <summary>
    /// Negative stored values (rated or declined) stop here. With remindValueLoop 3 and a stored 0,
    /// the first two calls store 1 and 2 and return; the third computes 3 and opens the dialog
    /// without storing it.
    /// </summary>
    public void ShowRateUsPopup()
    {
        long val = Singleton<MonsterProfileManager>.Instance.activeProfile.rateusData.GetValue(SystemInfo.deviceUniqueIdentifier);
        if (val < 0)
        {
            return;
        }

        val++;
        if (val < remindValueLoop)
        {
            Singleton<MonsterProfileManager>.Instance.activeProfile.rateusData.AddModifyUUID(SystemInfo.deviceUniqueIdentifier, val);
            return;
        }

        string rateUsText = MonsterUtility.Localize("Menus/loc_rateus_title");
        string rateUsQuestion = MonsterUtility.Localize("Menus/loc_rateus_body");
        string rateUsUrl;
        if (Singleton<GameManager>.Instance.m_AmazonBuild)
        {
            rateUsUrl = rateUrlAmazon;
        }
        else
        {
            rateUsUrl = rateUrlGooglePlay;
        }

        AndroidRateUsPopUp rateUsPopUp = AndroidRateUsPopUp.Create(rateUsText, rateUsQuestion, rateUsUrl);

        rateUsPopUp.OnComplete += onRatePopUpClose;
    }


    private void onRatePopUpClose(AndroidDialogResult result)
    {
        // Results other than these three leave the stored counter unchanged.
        switch (result)
        {
            case AndroidDialogResult.RATED:
                OnRated();
                break;
            case AndroidDialogResult.REMIND:
                OnRemind();
                break;
            case AndroidDialogResult.DECLINED:
                OnDeclined();
                break;


        }
    }

    private void OnRated()
    {
        Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_rateus_thanks");
        Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();

        Singleton<MonsterProfileManager>.Instance.activeProfile.rateusData.AddModifyUUID(SystemInfo.deviceUniqueIdentifier, -1); // rated
        Singleton<MonsterProfileManager>.Instance.SaveProfile();
        Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_TopMarks");
    }

    private void OnRemind()
    {
        long val = Singleton<MonsterProfileManager>.Instance.activeProfile.rateusData.GetValue(SystemInfo.deviceUniqueIdentifier);
        // Resetting to 0 restarts the count, so with remindValueLoop 3 the dialog returns on the
        // third call after a remind.
        val = 0;
        Singleton<MonsterProfileManager>.Instance.activeProfile.rateusData.AddModifyUUID(SystemInfo.deviceUniqueIdentifier, val); // remind
        Singleton<MonsterProfileManager>.Instance.SaveProfile();
    }

    private void OnDeclined()
    {
        Singleton<MonsterProfileManager>.Instance.activeProfile.rateusData.AddModifyUUID(SystemInfo.deviceUniqueIdentifier, -2); // declined
        Singleton<MonsterProfileManager>.Instance.SaveProfile();
    }
}
