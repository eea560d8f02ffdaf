/*
 * Covers the money popups and the gem and gold packs, which open from the garage's status bar.
 * Boot goes through BootOnline when the popups must open; the last test skips it and gets the
 * no-connection message instead. A pack pays only when SoomlaStore.MarkNextPurchasePaid names its
 * item before the click. Gold is credited through the store's currency events into
 * Profile.economy.Cash.
 */
using Server;
using Soomla.Store;
using UnityEngine;
using Xunit;

public class StoreTests : ShopTest
{

    /// <summary>
    /// Both helpers resolve paths under Game/UI/Menu; Label returns the UILabel text of the named
    /// child.
    /// </summary>
    static GameObject Popup(string name) { return Find("Game/UI/Menu/" + name); }
    static string Label(string path) { return Find("Game/UI/Menu/" + path).GetComponent<UILabel>().text; }

    /// <summary>With the server stand-in up: the popups check for internet access first.</summary>
    void BootOnline()
    {
        // The offline test boots the same way but without this call, so this call, made before
        // Boot, is what lets the popups open.
        UseServer(false);
        Boot();
        ShowGarage();
    }

    static void Open(string button)
    {
        Click(button);
        // A second of engine time lets the popup finish opening or closing before the caller
        // checks activeSelf.
        Engine.RunSeconds(1f);
    }

    [Fact]
    public void PacksShowTheStoresItemsAndOnlyAPaidPurchaseCreditsItsCurrencyOnce()
    {
        BootOnline();
        Open("Game/UI/Menu/StatusBar/AddCash");
        Assert.True(Popup("BuyMoney").activeSelf);
        Open("Game/UI/Menu/BuyMoney/Gems");
        Assert.False(Popup("BuyMoney").activeSelf);
        Assert.Equal("Starter Pack", Label("BuyGems/Pack1/Name"));
        Assert.Equal("Buying 30 gems", Label("BuyGems/Pack1/Description"));
        Assert.Equal("30", Label("BuyGems/Pack1/Amount"));
        Assert.Equal("2.69", Label("BuyGems/Pack1/Price"));
        Assert.Equal("3000", Label("BuyGems/Pack6/Amount"));

        // Nothing was marked paid, so this click credits no gems.
        Click("Game/UI/Menu/BuyGems/Pack1");
        Assert.Equal(0, Profile.economy.PremiumCash);
        // The mark covers only the next purchase: Pack2 credits 55 gems and the second click adds
        // nothing.
        SoomlaStore.MarkNextPurchasePaid(OBRIFENStore.GEMS_PACK2.ItemId);
        Click("Game/UI/Menu/BuyGems/Pack2");
        Assert.Equal(55, Profile.economy.PremiumCash);
        Click("Game/UI/Menu/BuyGems/Pack2");
        Assert.Equal(55, Profile.economy.PremiumCash);

        // Closing goes back to the money popup; then the gold packs.
        Open("Game/UI/Menu/BuyGems/Close");
        Assert.True(Popup("BuyMoney").activeSelf);
        Open("Game/UI/Menu/BuyMoney/Coins");
        Assert.Equal("Fistful Gold", Label("BuyCoins/Pack3/Name"));
        Assert.Equal("56000", Label("BuyCoins/Pack3/Amount"));
        SoomlaStore.MarkNextPurchasePaid(OBRIFENStore.GOLD_PACK3.ItemId);
        Click("Game/UI/Menu/BuyCoins/Pack3");
        // Gold Pack3 adds 56000 to Cash and leaves the 55 gems unchanged.
        Assert.Equal(56000, Profile.economy.Cash);
        Assert.Equal(55, Profile.economy.PremiumCash);
    }

    [Fact]
    public void GoldIsAStoreCurrency()
    {
        BootOnline();
        VirtualCurrency changed = null;
        // Records the last currency whose balance changed. The event is static, so the finally
        // block removes the handler even if the purchase throws.
        System.Action<VirtualCurrency, int, int> listen = (c, balance, added) => changed = c;
        StoreEvents.OnCurrencyBalanceChanged += listen;
        try
        {
            SoomlaStore.MarkNextPurchasePaid(OBRIFENStore.GOLD_PACK1.ItemId);
            StoreInventory.BuyItem(OBRIFENStore.GOLD_PACK1.ItemId);
        }
        finally { StoreEvents.OnCurrencyBalanceChanged -= listen; }
        Assert.NotNull(changed);
        Assert.Equal(OBRIFENStore.GOLDS_CURRENCY_ITEM_ID, changed.ItemId);
        // GOLD_PACK1 adds 15000 to Cash.
        Assert.Equal(15000, Profile.economy.Cash);
    }

    [Fact]
    public void OutOfMoneyLeadsToThePacks()
    {
        BootOnline();
        Menu.DisplayNotEnoughCashMessage(100, true);
        // The shop button goes straight to the gem packs, so closing them does not return to
        // BuyMoney as it does in the first test.
        Click(Menu.outOfMoneyMessage.shopButton);
        Engine.RunSeconds(1f);
        Assert.True(Popup("BuyGems").activeSelf);
        Open("Game/UI/Menu/BuyGems/Close");
        Assert.False(Popup("BuyMoney").activeSelf);
    }

    [Fact]
    public void OfflineThePacksDoNotOpenAndTheCashScreenPaysOnEveryVisit()
    {
        Boot();
        ShowGarage();
        Open("Game/UI/Menu/StatusBar/AddCash");
        Assert.False(Popup("BuyMoney").activeSelf);
        Assert.Equal("No internet connection. Please check your connection.", Singleton<GameManager>.Instance.simpleMessageBox.labelText.text);

        // Two visits to MenuCash, with MonsterSelected in between, leave 20000 cash and 100 gems.
        Run("call Game/UI/Menu MenuMainScript SwitchState MenuCash", "call Game/UI/Menu MenuMainScript SwitchState MonsterSelected",
            "call Game/UI/Menu MenuMainScript SwitchState MenuCash");
        Assert.Equal(20000, Profile.economy.Cash);
        Assert.Equal(100, Profile.economy.PremiumCash);
    }
}
