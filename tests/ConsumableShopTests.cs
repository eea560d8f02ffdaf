/*
 * Tests the consumable shop and the consumables in a race. The shop tests open the race selection
 * screen, click an item's buy button and then accept or cancel in the purchase dialog, checking
 * prices, owned counts, both currencies and the saved profile. The race tests arm items from the
 * HUD's slots and check that a jump spends them and updates the slot counts.
 */
using OBRIFEN;
using UnityEngine;
using Xunit;

/// <summary>
/// Item1 sells rocket jumps and Item3 boost refills, as the counts after each purchase show.
/// </summary>
public class ConsumableShopTests : ShopTest
{
    const string Shop = "Game/UI/Menu/ConsumableShop";

    /// <summary>A player past the tutorial opens the race selection screen and its shop button.</summary>
    void OpenShop()
    {
        // Tutorial mode is switched off before the screen opens, so the button check reflects a
        // player past the tutorial.
        Profile.tutorialProgression.tutorialModeActive = false;
        ShowRaceSelection();
        Assert.True(Find("Game/UI/Menu/RaceSelection/ConsumableShopButton").activeInHierarchy);
        Click("Game/UI/Menu/RaceSelection/ConsumableShopButton");
    }

    [Fact]
    public void BuyRocketJumpsWithCashAndSeeTheCount()
    {
        Boot();
        Profile.economy.AwardCash(1000);
        OpenShop();
        Assert.True(Menu.m_ConsumableShop.gameObject.activeSelf);
        // Item1 sells three rocket jumps for 600 cash; the player starts out owning two.
        Assert.Equal("600", Find(Shop + "/Item1/Buy/PriceLabel").GetComponent<UILabel>().text);
        Assert.Equal("x3", Find(Shop + "/Item1/Buy/CountLabel").GetComponent<UILabel>().text);
        Assert.Equal("2", Find(Shop + "/Item1/Owned/Count").GetComponent<UILabel>().text);

        Click(Shop + "/Item1/Buy");
        MonsterMenuPurchaseConfirmationMessage confirm = Menu.purchaseConfirmationMessage;
        Assert.Equal("600", confirm.priceLabel.text);
        Assert.True(confirm.normalIcon.activeSelf);
        // Accepting spends 600 of the 1000 cash and adds three: 2 + 3 = 5 owned, 400 cash left.
        Click(confirm.acceptButton);

        Assert.Equal(5, Count(PlayerInventory.Item.Type.RocketJump));
        Assert.Equal(400, Profile.economy.Cash);
        Assert.Equal("5", Find(Shop + "/Item1/Owned/Count").GetComponent<UILabel>().text);
        // Loading the saved profile shows the purchase already written to disk.
        PlayerProfile saved = PlayerProfilerManager.Load("default");
        Assert.Equal(5, saved.playerInventory.GetItemCount(PlayerInventory.Item.Type.RocketJump));
        Assert.Equal(400, saved.economy.Cash);
    }

    [Fact]
    public void OnlyCashPaysAndOnlyTheConfirmedItemIsBought()
    {
        Boot();
        Profile.economy.AwardPremiumCash(5000);
        OpenShop();
        // Gems cannot pay: with 5000 gems and no cash, the out-of-money box opens with Item3's
        // price of 450 and the gold icon, and no confirmation appears.
        Click(Shop + "/Item3/Buy");
        MonsterMenuOutOfMoneyMessage outOfMoney = Menu.outOfMoneyMessage;
        Assert.True(outOfMoney.gameObject.activeSelf);
        Assert.Equal("450", outOfMoney.priceLabel.text);
        Assert.True(outOfMoney.gold.gameObject.activeSelf);
        Assert.False(Menu.purchaseConfirmationMessage.gameObject.activeSelf);

        Profile.economy.AwardCash(1000);
        Click(Shop + "/Item2/Buy");
        // A cancelled Item2 purchase buys nothing, so super perfects stay at two.
        Click(Menu.purchaseConfirmationMessage.cancelButton);
        Click(Shop + "/Item3/Buy");
        // Only Item3 is paid for: 1000 - 450 = 550 cash, gems untouched, boost refills now three.
        Click(Menu.purchaseConfirmationMessage.acceptButton);

        Assert.Equal(2, Count(PlayerInventory.Item.Type.SuperPerfect));
        Assert.Equal(3, Count(PlayerInventory.Item.Type.BoostRefill));
        Assert.Equal(550, Profile.economy.Cash);
        Assert.Equal(5000, Profile.economy.PremiumCash);
    }
}

/// <summary>The consumables in a race: the HUD's icons (UIManager) arm them on the player's racer,
/// and the racer spends one at a jump.</summary>
public class ConsumableRaceTests : RaceTest
{
    /// <summary>
    /// The HUD table whose Slot1, Slot2 and Slot3 hold the consumable icons.
    /// </summary>
    const string Icons = "Game/UI/HUD/Consumables/Table";

    [Fact]
    public void ARocketJumpArmedFromTheHudIsSpentAtTheJumpAndTheLastOneDisarms()
    {
        BootToRaceSelection(null);
        // Uses one of the two starting rocket jumps, so the jump later spends the last one.
        Profile.playerInventory.UseItem(PlayerInventory.Item.Type.RocketJump);
        StartRace("Training");
        Countdown();
        // Owned: one rocket jump and two super perfects; no boost refill.
        Transform slots = Find(Icons).transform;
        Assert.True(slots.Find("Slot1").gameObject.activeSelf);
        Assert.True(slots.Find("Slot2").gameObject.activeSelf);
        Assert.False(slots.Find("Slot3").gameObject.activeSelf);
        Assert.Equal("1", Get<UILabel>(Icons + "/Slot1/RocketJump/Count").text);

        // Clicking the slot arms the item on the player's racer and shows its active effect.
        Run("send " + Icons + "/Slot1 OnClick");
        Assert.True(Player.IsItemActive(PlayerInventory.Item.Type.RocketJump));
        Assert.True(Find(Icons + "/Slot1/RocketJump/ActiveEffect").activeSelf);
        Assert.True(DriveTo(58.8f));
        // The tap at 58.8 is the jump; it spends the last rocket jump, which also disarms it, and
        // leaves the super perfects untouched.
        Tap();
        Assert.Equal(0, Count(PlayerInventory.Item.Type.RocketJump));
        Assert.Equal("0", Get<UILabel>(Icons + "/Slot1/RocketJump/Count").text);
        Assert.False(Player.IsItemActive(PlayerInventory.Item.Type.RocketJump));
        Assert.Equal(2, Count(PlayerInventory.Item.Type.SuperPerfect));
    }

    [Fact]
    public void ASuperPerfectMakesAnEarlyTapPerfect()
    {
        BootToRaceSelection(null);
        StartRace("Training");
        Countdown();
        // Slot2 arms a super perfect; the tap at 57.2 comes early.
        Run("send " + Icons + "/Slot2 OnClick");
        Assert.True(DriveTo(57.2f));
        Tap();
        // Unarmed, this tap scores about 40.
        Assert.Equal(100, Stats.playerJumpScore);
        // One of two super perfects is spent, and with one left the item stays armed.
        Assert.Equal(1, Count(PlayerInventory.Item.Type.SuperPerfect));
        Assert.True(Player.IsItemActive(PlayerInventory.Item.Type.SuperPerfect));
    }
}
