// The garage: the bike dealer, my bikes, part upgrades, deliveries, customizing and the
// mechanic, played through the menu screens of data/scenes/core/garage*.txt as the player taps them.
using System.Linq;
using OBRIFEN;
using UnityEngine;
using Xunit;

/// <summary>
/// Each fact boots a fresh game, grants money, bikes or items straight on the profile, then taps
/// menu buttons by path and reads labels, menu states and the economy; Saved checks what reached
/// the disk.
/// </summary>
public class GarageTests : GameTest
{
    const string Menu = "Game/UI/Menu/";

    static MenuMainScript Main { get { return Singleton<MenuMainScript>.Instance; } }
    static VehicleDatabase Bikes { get { return Profile.vehicleDatabase; } }
    static EconomySystem Money { get { return Profile.economy; } }
    /// <summary>
    /// Each read loads the "default" profile from the save folder anew, so asserts on it check what
    /// was saved, not the live profile in memory.
    /// </summary>
    static PlayerProfile Saved { get { return PlayerProfilerManager.Load("default"); } }
    static VehicleProfile Bike(string name) { return Bikes.GetVehicleProfile(name); }

    /// <summary>
    /// Paths are relative to the menu root, and hidden objects are found too, so an assert can tell
    /// a hidden panel from a missing one.
    /// </summary>
    GameObject Find(string path) { return host.commands.Find(Menu + path, false); }
    T Get<T>(string path) where T : Component { return Find(path).GetComponent<T>(); }
    string Text(string path) { return Get<UILabel>(path).text; }
    /// <summary>
    /// activeInHierarchy: a child counts as hidden when any parent is hidden, even if its own flag
    /// is on.
    /// </summary>
    bool Shown(string path) { return Find(path).activeInHierarchy; }
    /// <summary>
    /// One host send command per path, in the order given, so a tab and then an item on it can be
    /// tapped in one call.
    /// </summary>
    void Tap(params string[] paths) { foreach (string p in paths) Run("send " + Menu + p + " OnClick"); }

    /// <summary>A tap on a shared popup's button (the popups are MenuMainScript's).</summary>
    static void Press(Component button)
    {
        // The popup's button is reached through MenuMainScript's field rather than a path, and one
        // frame runs before the test goes on.
        button.gameObject.SendMessage("OnClick");
        Engine.RunFrames(1);
    }

    static void Accept() { Press(Main.purchaseConfirmationMessage.acceptButton); }
    static bool Confirming { get { return Main.purchaseConfirmationMessage.gameObject.activeSelf; } }
    static bool OutOfMoney { get { return Main.outOfMoneyMessage.gameObject.activeSelf; } }

    /// <summary>Opens the dealer and waits while it shows its first pick (a delayed click on its button).</summary>
    void OpenDealer()
    {
        Tap("GarageButtons/Dealer");
        Run("wait 1");
    }

    /// <summary>A player past the tutorials, with money, who taps the start screen's garage button.</summary>
    void BootGarage(int cash, int gems)
    {
        // Money is granted and the tutorials marked done before the first tap, and the start
        // button must then land on the garage screen itself (MonsterSelected), not on the dealer a
        // new player is sent to.
        Boot();
        Money.AwardCash(cash);
        Money.AwardPremiumCash(gems);
        PastTheTutorials();
        Tap("Start/Play");
        Assert.Equal(MenuMainScript.MenuState.MonsterSelected, Main.menuState);
    }

    /// <summary>Owned bikes (as a reward gives them), the first one equipped.</summary>
    static void Own(params string[] bikes)
    {
        foreach (string b in bikes) Bikes.UnlockVehicle(b);
        // The list must name at least one bike: bikes[0] is equipped, and an empty list throws.
        Bikes.EquipVehicle(bikes[0]);
        Engine.RunFrames(1);
    }

    /// <summary>The mechanic's track played: the race selection, opened and left, shows its button.</summary>
    void UnlockMechanic()
    {
        // Until this track is played the mechanic button stays hidden; visiting the race selection
        // and going back brings it up.
        Profile.gameProgression.playedTracks.Add("LeagueRaceTier01_02");
        Tap("RaceButton", "BackButton");
    }

    /// <summary>The game's clock moves on: the deliveries were ordered that much earlier.</summary>
    static void Later(int seconds)
    {
        // Moves every order's time back rather than the clock forward; calls add up, so Later(30)
        // then Later(31) put an order 61 seconds back. Two frames then run before the asserts.
        foreach (DeliveryBase d in Profile.delivery.deliveryList) d.orderTime -= MonsterUtility.SecondsToTicks(seconds);
        Engine.RunFrames(2);
    }

    // ------------------------------------------------------------------ 5 bike dealer

    [Fact]
    public void ANewPlayerIsSentToTheDealerAndBuysTheFirstBikeForCash()
    {
        // The two training races are won, and their prizes paid.
        Boot();
        // Both training races are recorded as won and played, with 1200 cash as their prizes would
        // leave it; the start button then sends this player to the dealer.
        Profile.gameProgression.wonTracks.AddRange(new[] { "TrainingRaceIntro01", "TrainingRaceIntro02" });
        Profile.gameProgression.playedTracks.AddRange(new[] { "TrainingRaceIntro01", "TrainingRaceIntro02" });
        Money.AwardCash(1200);
        Tap("Start/Play");
        Run("wait 1");
        Assert.Equal(MenuMainScript.MenuState.BikeDealerStart, Main.menuState);
        // A new player's dealer hides the tier tabs; in BootGarage's setup they show (see the tier
        // fact).
        Assert.False(Shown("BikeDealer/Tiers"));
        Assert.Equal("Mudcrusher", Text("BikeDealer/Bikes/Wrap/Bike1/Name"));
        Assert.NotNull(ShowRoomBike.instance);

        Tap("BikeDealer/Bikes/Wrap/Bike1");
        // Bike01 costs 1000 cash or 10 gems; paying cash leaves 1200 - 1000 = 200, equips the bike
        // at once without a delivery and completes the bike-buying tutorial.
        Assert.Equal("1000", Text("BikeDealer/Buy/Dual/CashPrice"));
        Assert.Equal("10", Text("BikeDealer/Buy/Dual/GemPrice"));
        Assert.Equal("30", Text("BikeDealer/Stats/Power/Value"));
        Tap("BikeDealer/Buy/Dual/BuyCash");
        Assert.True(Confirming);
        Assert.Equal("1000", Main.purchaseConfirmationMessage.priceLabel.text);
        Accept();

        Assert.Equal(200, Money.Cash);
        Assert.Equal("Bike01", Bikes.selectedVehicleName);
        Assert.Equal(VehicleProfile.eStatus.eEquipped, Bike("Bike01").status);
        Assert.True(Shown("BikeDealer/Owned"));
        Assert.False(Shown("BikeDealer/Buy"));
        Assert.True(TutorialManager.IsTutorialCompleted("BuyBikeTutorial"));
        // Both the equipped bike and the cash are already in the saved profile, with no screen
        // left first.
        Assert.Equal("Bike01", Saved.vehicleDatabase.selectedVehicleName);
        Assert.Equal(200, Saved.economy.Cash);
    }

    [Fact]
    public void DealerSellsAGemOnlyBikeWhichIsOrderedAndTheFirstSpeedUpIsFree()
    {
        BootGarage(0, 50);
        OpenDealer();
        Assert.Equal("4000", Text("BikeDealer/Buy/Dual/CashPrice"));

        // Bike3 has a single gem price: 50 - 40 = 10 gems left, and the bike goes into delivery
        // instead of being equipped, so no bike is selected yet.
        Tap("BikeDealer/Bikes/Wrap/Bike3", "BikeDealer/Buy/Single/Buy");
        Assert.Equal("40", Main.purchaseConfirmationMessage.priceLabel.text);
        Assert.True(Main.purchaseConfirmationMessage.premiumIcon.activeSelf);
        Accept();
        Assert.Equal(10, Money.PremiumCash);
        Assert.Equal(VehicleProfile.eStatus.eDelivery, Bike("Bike03").status);
        Assert.True(Shown("BikeDealer/Delivery"));
        Assert.Equal("", Bikes.selectedVehicleName);

        // The first delivery may be hurried for free.
        Assert.True(Shown("DeliveryScreen"));
        // The free hurry is shown as FREE, still passes through the confirmation, costs no gems
        // and sets freeDeliveryUsed; the bike then arrives at once and is equipped.
        Assert.Equal("FREE", Text("DeliveryScreen/Price"));
        Tap("DeliveryScreen/Buy");
        Accept();
        Assert.Equal(10, Money.PremiumCash);
        Assert.True(Profile.playerProgression.freeDeliveryUsed);
        Assert.Empty(Profile.delivery.deliveryList);
        Assert.Equal("Bike03", Bikes.selectedVehicleName);
        Assert.True(Shown("BikeDealer/Owned"));
    }

    [Fact]
    public void NotEnoughMoneyOpensItsDialogAndACanceledPurchaseTakesNothing()
    {
        BootGarage(1500, 5);
        OpenDealer();
        // Bike2 costs 2500 cash or 25 gems against 1500 and 5: each button opens the out-of-money
        // dialog with the full price, not the shortfall, and no confirmation.
        Tap("BikeDealer/Bikes/Wrap/Bike2", "BikeDealer/Buy/Dual/BuyCash");
        Assert.True(OutOfMoney);
        Assert.False(Confirming);
        Assert.Equal("2500", Main.outOfMoneyMessage.priceLabel.text);
        Press(Main.outOfMoneyMessage.cancelButton);

        Tap("BikeDealer/Buy/Dual/BuyGem");
        Assert.True(OutOfMoney);
        Assert.True(Main.outOfMoneyMessage.gem.gameObject.activeSelf);
        Assert.Equal("25", Main.outOfMoneyMessage.priceLabel.text);
        Press(Main.outOfMoneyMessage.cancelButton);

        // Bike1 at 1000 is affordable, so its confirmation opens; cancelling it leaves cash, gems
        // and the owned list as they were, with the buy panel still in place.
        Tap("BikeDealer/Bikes/Wrap/Bike1", "BikeDealer/Buy/Dual/BuyCash");
        Assert.True(Confirming);
        Press(Main.purchaseConfirmationMessage.cancelButton);
        Assert.Equal(1500, Money.Cash);
        Assert.Equal(5, Money.PremiumCash);
        Assert.Empty(Bikes.unlockedVehicles);
        Assert.True(Shown("BikeDealer/Buy"));
    }

    [Fact]
    public void TheTiersCanBeBrowsedAndEachShowsItsBikes()
    {
        BootGarage(20000, 0);
        OpenDealer();
        // Tier 1 is selected when the dealer opens; each tier tap is followed by a second's wait
        // before its bikes are read.
        Assert.Equal(1, Get<MenuBikeDealerStart>("").selectedTier);
        Assert.True(Shown("BikeDealer/Tiers"));

        Tap("BikeDealer/Tiers/Tier2");
        Run("wait 1");
        Assert.Equal(2, Get<MenuBikeDealerStart>("").selectedTier);
        Assert.True(Shown("BikeDealer/Tiers/Tier2/Selected"));
        Assert.False(Shown("BikeDealer/Tiers/Tier1/Selected"));
        string[] names = Enumerable.Range(1, 6).Select(i => Text("BikeDealer/Bikes/Wrap/Bike" + i + "/Name")).ToArray();
        Assert.Equal(new[] { "Road Ripper", "Iron Hoof", "Sand Viper", "Blast Wave", "Rumble Beast", "Night Fury" }, names);
        // The last bike of the tier the player can afford is shown first.
        Assert.Equal("16000", Text("BikeDealer/Buy/Dual/CashPrice"));

        Tap("BikeDealer/Tiers/Tier3");
        Run("wait 1");
        Assert.Equal("Titan", Text("BikeDealer/Bikes/Wrap/Bike1/Name"));
        Assert.Equal("50000", Text("BikeDealer/Buy/Dual/CashPrice"));
    }

    // ------------------------------------------------------------------ 6 my bikes

    [Fact]
    public void MyBikesPagesThroughOwnedBikesAndTheEquippedOneIsSaved()
    {
        BootGarage(0, 0);
        // Five owned bikes, four to a page: the first page fills slots 1 to 4, and the fifth,
        // Bike07 here, is alone on the second page with slot 2 blank.
        Own("Bike01", "Bike02", "Bike04", "Bike05", "Bike07");
        Tap("StatusBar/MyBikes");
        Assert.Equal(MenuMainScript.MenuState.MyBike, Main.menuState);
        Assert.Equal("Mudcrusher", Text("MyBikes/Bike1/Name"));
        Assert.Equal("BgMotivator", Get<UISprite>("MyBikes/Bike1/Background").spriteName);
        Assert.Equal("Gravel King", Text("MyBikes/Bike4/Name"));
        Assert.Equal("1 - 153", Text("MyBikes/Bike2/Rating"));
        Assert.True(Shown("MyBikes/BtnMyBikesNextPage"));
        Assert.False(Shown("MyBikes/BtnMyBikesPreviousPage"));

        Tap("MyBikes/BtnMyBikesNextPage");
        Assert.Equal("Road Ripper", Text("MyBikes/Bike1/Name"));
        Assert.Equal("", Text("MyBikes/Bike2/Name"));
        Assert.False(Shown("MyBikes/BtnMyBikesNextPage"));
        Assert.True(Shown("MyBikes/BtnMyBikesPreviousPage"));

        // Tapping a bike equips it at once: Bike07 becomes selected and Bike01 drops back to
        // available, while the slot's background sprite stays the same.
        Tap("MyBikes/Bike1");
        Assert.Equal("Bike07", Bikes.selectedVehicleName);
        Assert.Equal(VehicleProfile.eStatus.eAvailable, Bike("Bike01").status);
        Assert.Equal("BgMotivator", Get<UISprite>("MyBikes/Bike1/Background").spriteName);
        Run("send Game/UI/Menu/BackButton OnClick", "wait 0.1");
        Assert.Equal(MenuMainScript.MenuState.MonsterSelected, Main.menuState);
        Assert.Equal("Bike07", Saved.vehicleDatabase.selectedVehicleName);
    }

    [Fact]
    public void MyBikesOpensOnTheEquippedBikesPageAndABikeOnItsWayCannotBeEquipped()
    {
        BootGarage(0, 0);
        // The list opens at offset 1 rather than at the start, and the ordered bike is listed with
        // the owned ones; tapping its slot leaves Bike05 equipped and Bike08 still in delivery.
        Own("Bike07", "Bike01", "Bike02", "Bike04", "Bike05");
        Bikes.EquipVehicle("Bike05");
        Bikes.OrderVehicle("Bike08", 900);
        Tap("StatusBar/MyBikes");
        Assert.Equal(1, Get<MenuMyBikes>("").m_CurrentOffset);
        Assert.Equal("Gravel King", Text("MyBikes/Bike1/Name"));
        Assert.Equal("Iron Hoof", Text("MyBikes/Bike2/Name"));

        Tap("MyBikes/Bike2");
        Assert.Equal("Bike05", Bikes.selectedVehicleName);
        Assert.Equal(VehicleProfile.eStatus.eDelivery, Bike("Bike08").status);
    }

    // ------------------------------------------------------------------ 7 upgrades

    /// <summary>A player who bought Bike01 and has used the free upgrades, on the upgrade screen.</summary>
    void BootUpgrading(int cash, int engineLevel)
    {
        BootGarage(cash, 0);
        Own("Bike01");
        // UseItem returns false once no FreeUpgrade item is left, so the loop spends them all and
        // prices show in cash.
        while (Profile.playerInventory.UseItem(PlayerInventory.Item.Type.FreeUpgrade)) { }
        // Engine levels are unlocked and equipped one by one from 1, leaving the engine at
        // engineLevel; 0 leaves it stock.
        for (int level = 1; level <= engineLevel; level++)
        {
            Bikes.UnlockVehicleUpgrade("Bike01", "Engine", level);
            Bikes.EquipVehicleUpgrade("Bike01", "Engine", level);
        }
        Tap("GarageButtons/Upgrade", "Upgrade/Parts/Part3Engine");
        Run("wait 1");
    }

    [Fact]
    public void UpgradingAPartChargesTheMatrixPriceAndTheStatsPanelShowsTheNextGain()
    {
        BootUpgrading(1000, 0);
        // Stock engine: the next stage costs 250 and adds 3 power to 30. After paying, 1000 - 250
        // = 750, the engine is at stage 1 with 33 + 3 shown next, and stage 2 is priced 380.
        Assert.Equal("Engine - STOCK PART", Text("Upgrade/Part"));
        Assert.Equal("250", Text("Upgrade/Buy/Single/Price"));
        Assert.Equal("30[00FF00] + 3[-]", Text("Upgrade/Stats/Power/Value"));
        Assert.Equal("32", Text("Upgrade/Stats/Control/Value"));

        Tap("Upgrade/Buy/Single/Buy");
        Assert.Equal("250", Main.purchaseConfirmationMessage.priceLabel.text);
        Accept();
        Assert.Equal(750, Money.Cash);
        Assert.Equal(1, Bike("Bike01").GetPartType("Engine").eqIdx);
        Assert.Equal("Engine - STAGE 1", Text("Upgrade/Part"));
        Assert.Equal("380", Text("Upgrade/Buy/Single/Price"));
        Assert.Equal("33[00FF00] + 3[-]", Text("Upgrade/Stats/Power/Value"));
        Assert.Equal("1", Text("Upgrade/Parts/Part3Engine/Level"));
        Assert.Equal(1, Saved.vehicleDatabase.GetVehicleProfile("Bike01").GetPartType("Engine").eqIdx);

        // Each part keeps its own price row: the stock boost's first stage is 150.
        Tap("Upgrade/Parts/Part1Boost");
        Run("wait 1");
        Assert.Equal("Boost - STOCK PART", Text("Upgrade/Part"));
        Assert.Equal("150", Text("Upgrade/Buy/Single/Price"));
    }

    [Fact]
    public void AFreeUpgradeItemMakesTheNextLevelFreeAndIsUsedUp()
    {
        BootUpgrading(0, 0);
        // With no cash, one FreeUpgrade item prices the chassis's next level as Free (FREE on the
        // confirmation); buying spends the item, and the following level shows its cash price,
        // 300.
        Profile.playerInventory.AddItem(PlayerInventory.Item.Type.FreeUpgrade, 1);
        Tap("Upgrade/Parts/Part2Chassis");
        Run("wait 1");
        Assert.Equal("Free", Text("Upgrade/Buy/Single/Price"));
        Tap("Upgrade/Buy/Single/Buy");
        Assert.Equal("FREE", Main.purchaseConfirmationMessage.priceLabel.text);
        Accept();
        Assert.Equal(1, Bike("Bike01").GetPartType("Chassis").eqIdx);
        Assert.Equal(0, Profile.playerInventory.GetItemCount(PlayerInventory.Item.Type.FreeUpgrade));
        Assert.Equal("300", Text("Upgrade/Buy/Single/Price"));
    }

    [Fact]
    public void APartWithADeliveryTimeArrivesLaterAndIsEquippedThen()
    {
        BootUpgrading(1000, 2);
        // The free delivery is spent first; stage 3 at 620 then leaves 1000 - 620 = 380 and waits
        // in delivery, with the engine still at stage 2.
        Profile.playerProgression.UseFreeDelivery();
        Assert.Equal("620", Text("Upgrade/Buy/Single/Price"));
        Tap("Upgrade/Buy/Single/Buy");
        Accept();
        Assert.Equal(380, Money.Cash);
        Assert.Equal(2, Bike("Bike01").GetPartType("Engine").eqIdx);
        Assert.Equal(VehicleProfile.eStatus.eDelivery, Bikes.GetVehiclePartStatus("Bike01", "Engine", 3).status);
        Assert.True(Shown("Upgrade/Delivery"));
        Assert.False(Shown("Upgrade/Buy"));

        // The part arrives between 30 and 61 seconds after the order: it is equipped on arrival,
        // announced and saved, and stage 4 is priced 1000.
        Later(30);
        Assert.Equal(2, Bike("Bike01").GetPartType("Engine").eqIdx);
        Later(31);
        Assert.Equal(3, Bike("Bike01").GetPartType("Engine").eqIdx);
        Assert.True(Shown("DeliveryScreen"));
        Assert.Equal("Your part has been delivered!", Text("DeliveryScreen/Message"));
        Assert.Equal("1000", Text("Upgrade/Buy/Single/Price"));
        Assert.Equal(3, Saved.vehicleDatabase.GetVehicleProfile("Bike01").GetPartType("Engine").eqIdx);
    }

    [Fact]
    public void TheLastLevelIsRefusedAndAPartTooDearOpensTheMoneyDialog()
    {
        // At stage 5, the last, the buy panel is hidden and a check mark shown; calling the
        // upgrade handler directly opens neither popup.
        BootUpgrading(100, 5);
        Assert.Equal("Engine - STAGE 5 - MAX", Text("Upgrade/Part"));
        Assert.False(Shown("Upgrade/Buy"));
        Assert.True(Shown("Upgrade/Parts/Part3Engine/Check"));
        Run("call Game/UI/Menu MenuMonsterUpgradingStateScript OnUpgradeButtonPressed");
        Assert.False(Confirming);
        Assert.False(OutOfMoney);

        // The stock boost at 150 against 100 cash opens the out-of-money dialog with that price
        // and takes nothing.
        Tap("Upgrade/Parts/Part1Boost");
        Run("wait 1");
        Tap("Upgrade/Buy/Single/Buy");
        Assert.True(OutOfMoney);
        Assert.Equal("150", Main.outOfMoneyMessage.priceLabel.text);
        Assert.Equal(100, Money.Cash);
        Assert.Equal(0, Bike("Bike01").GetPartType("Boost").eqIdx);
    }

    // ------------------------------------------------------------------ 8 deliveries

    [Fact]
    public void ABikeArrivesAfterItsDeliveryTimeAndIsAnnounced()
    {
        BootGarage(3000, 0);
        // With the free delivery spent, the 2500 bike is not hurried: no delivery screen shows,
        // and the timer starts at 00:01:59.
        Profile.playerProgression.UseFreeDelivery();
        OpenDealer();
        Tap("BikeDealer/Bikes/Wrap/Bike2", "BikeDealer/Buy/Dual/BuyCash");
        Accept();
        Assert.False(Shown("DeliveryScreen"));
        Assert.Equal("00:01:59", Text("BikeDealer/Delivery/Timer"));
        Run("send Game/UI/Menu/BackButton OnClick");

        // At 100 seconds it is too early; 100 + 21 = 121 passes the timer, and the bike arrives as
        // available rather than equipped, with Color02 as its colour and the list emptied.
        Later(100);
        Assert.Equal(VehicleProfile.eStatus.eDelivery, Bike("Bike02").status);
        Later(21);
        Assert.Equal(VehicleProfile.eStatus.eAvailable, Bike("Bike02").status);
        Assert.Equal("Color02", Bike("Bike02").colorName);
        Assert.Empty(Profile.delivery.deliveryList);
        Assert.True(Shown("DeliveryScreen"));
        Assert.Equal("Your bike has been delivered!", Text("DeliveryScreen/Message"));
        Assert.Equal(VehicleProfile.eStatus.eAvailable, Saved.vehicleDatabase.GetVehicleProfile("Bike02").status);
        Tap("DeliveryScreen/OK");
        Assert.False(Shown("DeliveryScreen"));

        // Notes come at most every popupTriggerSeconds; what arrived meanwhile is announced together.
        Bikes.OrderVehicle("Bike04", 120);
        Bikes.OrderVehicle("Bike05", 120);
        // Both 120-second orders have arrived after 200 seconds, yet no note shows until
        // popupTriggerSeconds is 0; the next frame then shows the plural message.
        Later(200);
        Assert.Equal(VehicleProfile.eStatus.eAvailable, Bike("Bike05").status);
        Assert.False(Shown("DeliveryScreen"));
        Singleton<DeliveryManager>.Instance.popupTriggerSeconds = 0;
        Engine.RunFrames(1);
        Assert.Equal("Your deliveries have arrived!", Text("DeliveryScreen/Message"));
    }

    [Fact]
    public void HurryingADeliveryCostsGemsByTheMinutesLeft()
    {
        BootGarage(0, 2);
        Own("Bike01");
        Profile.playerProgression.UseFreeDelivery();
        // 10.5 minutes left at 0.2 gems a minute: 2.1, so 3 gems.
        Bikes.OrderVehicle("Bike13", 630);
        // Queued before the dealer opens, so it opens on the ordered bike and its delivery panel
        // can be tapped.
        Get<MenuBikeDealerStart>("").QueueSelectBike("Bike13");
        OpenDealer();
        Tap("BikeDealer/Delivery");
        Assert.True(Shown("DeliveryScreen"));
        Assert.Equal("3", Text("DeliveryScreen/Price"));
        // 2 gems against 3: the dialog opens and the bike stays in delivery. After 5 more, 7 - 3 =
        // 4 gems remain, and the bike arrives and is equipped at once.
        Tap("DeliveryScreen/Buy");
        Assert.True(OutOfMoney);
        Assert.Equal(VehicleProfile.eStatus.eDelivery, Bike("Bike13").status);
        Press(Main.outOfMoneyMessage.cancelButton);

        Money.AwardPremiumCash(5);
        Tap("DeliveryScreen/Buy");
        Assert.Equal("3", Main.purchaseConfirmationMessage.priceLabel.text);
        Accept();
        Assert.Equal(4, Money.PremiumCash);
        Assert.Equal("Bike13", Bikes.selectedVehicleName);
        Assert.True(Shown("BikeDealer/Owned"));
        Engine.RunFrames(2);
        Assert.False(Shown("DeliveryScreen"));
    }

    // ------------------------------------------------------------------ 9 customizing

    [Fact]
    public void CustomizingBuysAndUsesACostumeADecalAndAPaintAndSavesThem()
    {
        BootGarage(2000, 30);
        Own("Bike01");
        Tap("GarageButtons/Customize");
        // Costume1 at 20 of the 30 gems leaves 10 and is worn at once, so the buy panel hides.
        Tap("Customize/MonsterCustomizeCostumes2/Wrap/Costume1");
        Assert.Equal("20", Text("Customize/Buy/Dual/GemPrice"));
        Tap("Customize/Buy/Dual/BuyGem");
        Accept();
        Assert.Equal(10, Money.PremiumCash);
        Assert.Equal("Costume01", Profile.driverProfile.usedCostumeName);
        Assert.False(Shown("Customize/Buy"));

        Tap("Customize/TabDecal", "Customize/Decals/Decal1");
        Assert.Equal("1000", Text("Customize/Buy/Single/Price"));
        Tap("Customize/Buy/Single/Buy");
        Accept();
        Assert.Equal(1000, Money.Cash);
        Assert.Equal("Decal01", Bike("Bike01").usedDecal);
        Assert.True(Shown("Customize/Decals/Decal1/Possess"));

        Tap("Customize/TabPaint");
        Color picked = Get<MonsterColorPicker>("Customize/ColorPicker").currentColor;
        // A touch at 640, 360, held a tenth of a second, picks a new colour from the picker.
        Run("touch 640 360", "wait 0.1", "release");
        Assert.NotEqual(picked, Get<MonsterColorPicker>("Customize/ColorPicker").currentColor);
        picked = Get<MonsterColorPicker>("Customize/ColorPicker").currentColor;
        // A colour of the picker's image (opaque), kept as 8-bit channels.
        Assert.Equal(1f, picked.a);
        // Paint at 500 cash leaves 500 of the 2000 after all three buys.
        Assert.Equal("500", Text("Customize/Buy/Dual/CashPrice"));
        Tap("Customize/Buy/Dual/BuyCash");
        Accept();
        Assert.Equal(500, Money.Cash);
        Assert.Equal((Color32)picked, (Color32)Bike("Bike01").colorRed);

        // After leaving and waiting 1.5 seconds, the save keeps the costume, its prefab path, the
        // decal and the colour, and the rider is rebuilt from that prefab.
        Run("send Game/UI/Menu/BackButton OnClick", "wait 1.5");
        PlayerProfile saved = Saved;
        Assert.Equal("Costume01", saved.driverProfile.usedCostumeName);
        Assert.Equal("Prefabs/Monsters/Bikers/PrePlayerMonster01", saved.driverProfile.usedCostumePrefabPath);
        Assert.Equal("Decal01", saved.vehicleDatabase.GetVehicleProfile("Bike01").usedDecal);
        Assert.Equal((Color32)picked, (Color32)saved.vehicleDatabase.GetVehicleProfile("Bike01").colorRed);
        Assert.StartsWith("PrePlayerMonster01", Rider().name);
    }

    /// <summary>
    /// The last child of the rider's seat in the garage, read as the current rider model.
    /// </summary>
    GameObject Rider()
    {
        Transform seat = host.commands.Find("Garage/BikeMenu/BikerPosition", false).transform;
        return seat.GetChild(seat.childCount - 1).gameObject;
    }

    [Fact]
    public void FreeItemsUnlockByThemselvesAndALockedCostumeIsOnlyTriedOn()
    {
        BootGarage(0, 50);
        Own("Bike01");
        Tap("GarageButtons/Customize");
        // Opening customize unlocks only the free items, Costume00 and Decal00, and marks the free
        // costume as possessed.
        Assert.Equal(new[] { "Costume00" }, Profile.driverProfile.unlockedCostumes);
        Assert.Equal(new[] { "Decal00" }, Bike("Bike01").unlockedDecals);
        Assert.True(Shown("Customize/MonsterCustomizeCostumes2/Wrap/Costume0/Possess"));
        Assert.False(Shown("Customize/MonsterCustomizeCostumes2/Wrap/Costume4/Possess"));

        // Costume4 is locked, yet tapping it rebuilds the rider from PrePlayerMonster05; its
        // 100-gem price against 50 opens the out-of-money dialog, and no gem is taken.
        Tap("Customize/MonsterCustomizeCostumes2/Wrap/Costume4");
        Run("wait 0.1");
        Assert.StartsWith("PrePlayerMonster05", Rider().name);
        Assert.Equal("100", Text("Customize/Buy/Single/Price"));
        Tap("Customize/Buy/Single/Buy");
        Assert.True(OutOfMoney);
        Press(Main.outOfMoneyMessage.cancelButton);
        Assert.Equal(50, Money.PremiumCash);

        // Leaving undoes the try-on: no costume is used, the rider goes back to
        // PrePlayerMonster02, and the save holds only Costume00.
        Run("send Game/UI/Menu/BackButton OnClick", "wait 1.5");
        Assert.Equal("", Profile.driverProfile.usedCostumeName);
        Assert.StartsWith("PrePlayerMonster02", Rider().name);
        Assert.Equal(new[] { "Costume00" }, Saved.driverProfile.unlockedCostumes);
    }

    // ------------------------------------------------------------------ 10 mechanic

    [Fact]
    public void TheMechanicsTuneUpBoostsTheNextRacesAndThenEnds()
    {
        BootGarage(0, 0);
        Own("Bike01");
        // Hidden until UnlockMechanic. The first visit shows the first-time panel with a free
        // first offer, which gives one tune-up and records freeTuneUpUsed in the save.
        Assert.False(Shown("GarageButtons/Mechanic"));
        UnlockMechanic();
        Tap("GarageButtons/Mechanic");
        Assert.True(Shown("MechanicScreen/FirstTime"));
        Assert.True(Shown("MechanicScreen/Offer1/Free"));
        Tap("MechanicScreen/Offer1");
        Assert.False(Shown("MechanicScreen"));
        Assert.Equal(1, Bike("Bike01").tuneUpCount);
        Assert.True(Saved.playerProgression.freeTuneUpUsed);

        GameManager game = Singleton<GameManager>.Instance;
        // Loading a race with a tune-up sets usingMechanicTuneUp, raises the player's stats (max
        // run speed 16.5 against 15 on the next load) and drops the count from 1 to 0.
        game.LoadLevel("LeagueRaceTier01_02", false);
        Assert.True(game.currentRaceSetupData.usingMechanicTuneUp);
        Assert.Equal(16.5f, game.currentRaceSetupData.playerStats.maxRunSpeed.value, 3);
        Assert.Equal(5.5f, game.currentRaceSetupData.playerStats.acceleration.value, 3);
        Assert.Equal(1.2f, game.currentRaceSetupData.playerStats.boostChargeRate.value, 3);
        Assert.Equal(0, Bike("Bike01").tuneUpCount);

        game.LoadLevel("LeagueRaceTier01_02", false);
        Assert.False(game.currentRaceSetupData.usingMechanicTuneUp);
        Assert.Equal(15f, game.currentRaceSetupData.playerStats.maxRunSpeed.value, 3);
    }

    [Fact]
    public void APaidTuneUpCostsGemsAndHidesTheOffersWhileItLasts()
    {
        BootGarage(0, 15);
        Own("Bike01");
        // With the free tune-up spent, the generic panel shows paid offers.
        Profile.playerProgression.UseFreeTuneUp();
        UnlockMechanic();
        Tap("GarageButtons/Mechanic");
        Assert.True(Shown("MechanicScreen/Generic"));
        Assert.True(Shown("MechanicScreen/Offer1/Pay"));
        // Offer3 at 18 gems against 15 opens the out-of-money dialog; Offer2 at 12 leaves 3 gems
        // and gives 3 tune-ups.
        Assert.Equal("18", Text("MechanicScreen/Offer3/Price"));
        Tap("MechanicScreen/Offer3");
        Assert.True(OutOfMoney);
        Press(Main.outOfMoneyMessage.cancelButton);

        Tap("MechanicScreen/Offer2");
        Assert.Equal("12", Main.purchaseConfirmationMessage.priceLabel.text);
        Accept();
        Assert.Equal(3, Money.PremiumCash);
        Assert.Equal(3, Bike("Bike01").tuneUpCount);
        Assert.False(Shown("MechanicScreen"));

        // While tune-ups remain, the offers are hidden and the panel tells how many races are
        // left.
        Tap("GarageButtons/Mechanic");
        Assert.False(Shown("MechanicScreen/Offer1"));
        Assert.Equal("Your bike is tuned up for 3 more races.", Text("MechanicScreen/TunedUp"));
    }

    [Fact]
    public void AWonTuneUpMakesTheFirstOfferFreeOnce()
    {
        BootGarage(0, 0);
        Own("Bike01");
        Profile.playerProgression.UseFreeTuneUp();
        // A FreeMechanic item makes only the first offer free; taking it gives one tune-up and
        // spends the item.
        Profile.playerInventory.AddItem(PlayerInventory.Item.Type.FreeMechanic, 1);
        UnlockMechanic();
        Tap("GarageButtons/Mechanic");
        Assert.True(Shown("MechanicScreen/Generic"));
        Assert.True(Shown("MechanicScreen/Offer1/Free"));
        Assert.True(Shown("MechanicScreen/Offer2/Pay"));
        Tap("MechanicScreen/Offer1");
        Assert.Equal(1, Bike("Bike01").tuneUpCount);
        Assert.Equal(0, Profile.playerInventory.GetItemCount(PlayerInventory.Item.Type.FreeMechanic));

        // After UseActiveVehicleInRace the offers show again and the first is paid: the item works
        // once.
        Bikes.UseActiveVehicleInRace();
        Tap("GarageButtons/Mechanic");
        Assert.True(Shown("MechanicScreen/Offer1/Pay"));
    }
}
