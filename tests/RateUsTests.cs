/*
 * The tests drive the real rate-us manager. LevelUp clears the dialog's static current reference,
 * asks the manager for the prompt, and reports whether a dialog appeared. Answers go through
 * AndroidRateUsPopUp.Answer. The tests expect every third level-up to ask, a remind answer to
 * restart that count, and a rate or decline answer to stop the prompt and store -1 or -2 under the
 * device's id.
 */
using UnityEngine;
using Xunit;

public class RateUsTests : ShopTest
{
    static RateUsManager RateUs { get { return Singleton<RateUsManager>.Instance; } }

    /// <summary>A level-up (the level-up message asks for the prompt); true when the dialog opened.</summary>
    static bool LevelUp()
    {
        // Cleared first so that a dialog left from an earlier call is not taken for a new one.
        AndroidRateUsPopUp.current = null;
        RateUs.ShowRateUsPopup();
        return AndroidRateUsPopUp.current != null;
    }

    [Fact]
    public void EveryThirdLevelUpAsksUntilThePlayerRates()
    {
        Boot();
        Assert.False(LevelUp());
        Assert.False(LevelUp());
        Assert.True(LevelUp());
        Assert.Equal("Rate us", AndroidRateUsPopUp.current.title);
        Assert.Equal(RateUs.rateUrlGooglePlay, AndroidRateUsPopUp.current.url);

        AndroidRateUsPopUp.Answer(AndroidDialogResult.REMIND);
        Assert.False(LevelUp());
        Assert.False(LevelUp());
        Assert.True(LevelUp());

        AndroidRateUsPopUp.Answer(AndroidDialogResult.RATED);
        Assert.Equal("Thank you for rating the game!", Singleton<GameManager>.Instance.simpleMessageBox.labelText.text);
        for (int i = 0; i < 6; i++) Assert.False(LevelUp());
        Assert.Equal(-1, OBRIFEN.PlayerProfilerManager.Load("default").rateusData.GetValue(SystemInfo.deviceUniqueIdentifier));
    }

    [Fact]
    public void DecliningStopsThePromptForGood()
    {
        Boot();
        LevelUp();
        LevelUp();
        Assert.True(LevelUp());
        AndroidRateUsPopUp.Answer(AndroidDialogResult.DECLINED);
        for (int i = 0; i < 6; i++) Assert.False(LevelUp());
        Assert.Equal(-2, Profile.rateusData.GetValue(SystemInfo.deviceUniqueIdentifier));
    }
}
