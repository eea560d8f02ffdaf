/*
 * Checks fuel through the menu. A race spends a unit, and gems buy a refill through the fuel popup
 * and the purchase confirmation. Moving the last-refill timestamp back returns one unit per whole
 * period. An empty tank with too few gems leads to the out-of-money dialog, and a rewarded video
 * pays fuel once. Each fact boots the game, steers it with host commands and clicks, and runs the
 * engine's clock before reading the economy and popup state.
 */
using ChartboostSDK;
using UnityEngine;
using Xunit;

public class FuelTests : ShopTest
{
    static MonsterMenuNotEnoughFuelMessage Popup { get { return Menu.notEnoughFuelMessage; } }
    static OBRIFEN.EconomySystem Economy { get { return Profile.economy; } }

    const string Select = "Game/UI/Menu/RaceSelection";

    /// <summary>A player past the race tutorials on the race selection screen, the daily chosen.</summary>
    void BootToDaily()
    {
        Boot();
        // Both intro training races are recorded as won and the tutorial mode is switched off
        // before the screen opens; the daily is then picked through its tier button.
        Profile.gameProgression.wonTracks.AddRange(new[] { "TrainingRaceIntro01", "TrainingRaceIntro02" });
        Profile.tutorialProgression.tutorialModeActive = false;
        ShowRaceSelection();
        Run("send " + Select + "/Tiers/Tier01/Daily OnClick");
    }

    [Fact]
    public void ARaceCostsFuelAndGemsRefillTheTank()
    {
        BootToDaily();
        // One unit per race: the full tank of 10 drops to 9 as the race starts.
        Assert.Equal("1", Find(Select + "/Details/Fuel/Cost").GetComponent<UILabel>().text);
        Run("send " + Select + "/Details/Race OnClick");
        Assert.Equal(9, Economy.currentFuel);
        Engine.RunSeconds(1f);
        // The race over (the race is the race jobs'), back on the race selection screen.
        Run("call Game GameManager RaceOver");
        Engine.RunSeconds(1.5f);
        Assert.Equal(MenuMainScript.MenuState.RaceSelection, Menu.menuState);
        // The bar shows 9 of 10 units: 0.9 filled, the ninth unit (index 8) fully opaque and the
        // tenth, the spent one, dimmed to 0.25 alpha.
        Assert.Equal(0.9f, Menu.statusBar.fuelBar.value, 3);
        TweenAlpha[] units = Menu.statusBar.fuelBar.GetComponent<MonsterMenuFuelBar>().elementsGroup.GetComponentsInChildren<TweenAlpha>(true);
        Assert.Equal(1f, units[8].GetComponent<UIWidget>().alpha, 3);
        Assert.Equal(0.25f, units[9].GetComponent<UIWidget>().alpha, 3);

        // Ten gems against a refill price of 2: after buying, 10 - 2 = 8 remain and the tank is
        // back to 10.
        Economy.AwardPremiumCash(10);
        // Pressing the bar with fuel left opens the popup titled "Get fuel"; an empty tank at the
        // race button gets "Low on fuel" instead.
        Run("send Game/UI/Menu/StatusBar/FuelBar OnPress true");
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Equal("Get fuel", Popup.titleLabel.text);
        Assert.Equal("2", Popup.priceLabel.text);
        Click("Game/UI/Menu/FuelPopup/Refill/Buy");
        MonsterMenuPurchaseConfirmationMessage confirm = Menu.purchaseConfirmationMessage;
        Assert.True(confirm.premiumIcon.activeSelf);
        Assert.Equal("2", confirm.priceLabel.text);
        Click(confirm.acceptButton);

        Assert.Equal(10, Economy.currentFuel);
        Assert.Equal(8, Economy.PremiumCash);
        Assert.False(Popup.gameObject.activeSelf);
    }

    [Fact]
    public void FuelRefillsOneUnitPerPeriodAwayUpToTheTank()
    {
        Boot();
        Economy.UseFuel(5);
        // With the last refill moved two and a half 300-second periods back, two whole units
        // return: 5 + 2 = 7.
        SetTimestamp(Economy, "_lastFuelAddTime", 2.5 * 300);
        Engine.RunFrames(2);
        Assert.Equal(7, Economy.currentFuel);
        // The part of a period already waited is dropped: the next unit takes a whole period.
        Assert.InRange(Singleton<MonsterFuelManager>.Instance.remainingTimeInSeconds, 299, 300);

        SetTimestamp(Economy, "_lastFuelAddTime", 100);
        Engine.RunFrames(2);
        Assert.Equal(7, Economy.currentFuel);
        Assert.InRange(Singleton<MonsterFuelManager>.Instance.WhenWillItBeFullInSeconds(), 699, 701);

        Economy.UseFuel(7);
        SetTimestamp(Economy, "_lastFuelAddTime", 100 * 300);
        Engine.RunFrames(2);
        Assert.Equal(10, Economy.currentFuel);
    }

    [Fact]
    public void WithoutFuelTheRaceWaitsAndTooFewGemsAskForGems()
    {
        BootToDaily();
        // An empty tank and 5 gems: the refill is priced 20 here, against 2 for a single missing
        // unit, and is out of reach.
        Economy.UseFuel(10);
        Economy.AwardPremiumCash(5);
        Engine.RunFrames(1);
        Run("send " + Select + "/Details/Race OnClick");
        Assert.Equal(MenuMainScript.MenuState.RaceSelection, Menu.menuState);
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Equal("Low on fuel", Popup.titleLabel.text);
        Click("Game/UI/Menu/FuelPopup/Refill/Buy");

        MonsterMenuOutOfMoneyMessage outOfMoney = Menu.outOfMoneyMessage;
        Assert.True(outOfMoney.gameObject.activeSelf);
        Assert.Equal("20", outOfMoney.priceLabel.text);
        Assert.True(outOfMoney.gem.gameObject.activeSelf);
        // Too few gems skip the purchase confirmation: the out-of-money dialog opens instead, and
        // neither fuel nor gems change.
        Assert.False(Menu.purchaseConfirmationMessage.gameObject.activeSelf);
        Assert.Equal(0, Economy.currentFuel);
        Assert.Equal(5, Economy.PremiumCash);
    }

    [Fact]
    public void AFullTankOffersNoRefillAndNoVideo()
    {
        Boot();
        ShowGarage();
        Run("send Game/UI/Menu/StatusBar/FuelBar OnPress true");
        Engine.RunSeconds(1.5f);
        // With the tank full, the popup shows FULL in place of a countdown and hides its refill
        // part, so a click on Buy opens no confirmation.
        Assert.Equal("FULL", Popup.remainingTimeLabel.text);
        Assert.False(Popup.refill.activeSelf);

        Click("Game/UI/Menu/FuelPopup/Refill/Buy");
        Assert.False(Menu.purchaseConfirmationMessage.gameObject.activeSelf);

        Engine.RunSeconds(1f);
        Click(Popup.m_FuelWatchVideoButton.transform);
        MonsterSimpleMessageBox box = Singleton<GameManager>.Instance.simpleMessageBox;
        Assert.True(box.gameObject.activeSelf);
        Assert.Equal("Your fuel tank is already full.", box.labelText.text);
        Assert.False(Singleton<GameManager>.Instance.simpleBusyScreen.gameObject.activeSelf);
    }

    [Fact]
    public void AWatchedVideoPaysItsFuelOnceAndKeepsTheRefillTime()
    {
        Boot();
        Economy.UseFuel(4);
        SetTimestamp(Economy, "_lastFuelAddTime", 100);
        long refillTime = Economy.lastFuelAddTime;
        ShowGarage();
        Run("send Game/UI/Menu/StatusBar/FuelBar OnPress true");
        Engine.RunSeconds(2.2f);
        Assert.True(Popup.m_FuelWatchVideoButton.activeSelf);

        Click(Popup.m_FuelWatchVideoButton.transform);
        // The busy screen covers the video while it plays; three frames later the reward is in, 6
        // + 2 = 8, and the refill time is untouched.
        Assert.True(Singleton<GameManager>.Instance.simpleBusyScreen.gameObject.activeSelf);
        Engine.RunFrames(3);

        Assert.Equal(8, Economy.currentFuel);
        Assert.Equal(refillTime, Economy.lastFuelAddTime);
        Assert.False(Singleton<GameManager>.Instance.simpleBusyScreen.gameObject.activeSelf);

        // A video shown elsewhere pays nothing here.
        CBExternal.cacheRewardedVideo(CBLocation.Default);
        Engine.RunFrames(2);
        CBExternal.showRewardedVideo(CBLocation.Default);
        Engine.RunFrames(3);
        Assert.Equal(8, Economy.currentFuel);
    }
}
