using OBRIFEN;
using Xunit;

public class ConsumableShopTests : ShopTest
{
    const string Shop = "Game/UI/Menu/ConsumableShop";

    static int Count(PlayerInventory.Item.Type type)
    {
        return Profile.playerInventory.GetItemCount(type);
    }

    [Fact]
    public void BuyRocketJumpsWithCashAndSeeTheCount()
    {
        Boot();
        Profile.economy.AwardCash(1000);
        Click("Game/UI/Menu/RaceSelection/ConsumableShopButton");
        Assert.True(Menu.m_ConsumableShop.gameObject.activeSelf);
        Assert.Equal("600", Find(Shop + "/Item1/Buy/PriceLabel").GetComponent<UILabel>().text);
        Assert.Equal("x3", Find(Shop + "/Item1/Buy/CountLabel").GetComponent<UILabel>().text);
        Assert.Equal("2", Find(Shop + "/Item1/Owned/Count").GetComponent<UILabel>().text);

        Click(Shop + "/Item1/Buy");
        MonsterMenuPurchaseConfirmationMessage confirm = Menu.purchaseConfirmationMessage;
        Assert.Equal("600", confirm.priceLabel.text);
        Assert.True(confirm.normalIcon.activeSelf);
        Click(confirm.acceptButton);

        Assert.Equal(5, Count(PlayerInventory.Item.Type.RocketJump));
        Assert.Equal(400, Profile.economy.Cash);
        Assert.Equal("5", Find(Shop + "/Item1/Owned/Count").GetComponent<UILabel>().text);
        PlayerProfile saved = PlayerProfilerManager.Load("default");
        Assert.Equal(5, saved.playerInventory.GetItemCount(PlayerInventory.Item.Type.RocketJump));
        Assert.Equal(400, saved.economy.Cash);
    }

    [Fact]
    public void OnlyCashPaysAndOnlyTheConfirmedItemIsBought()
    {
        Boot();
        Profile.economy.AwardPremiumCash(5000);
        Click("Game/UI/Menu/RaceSelection/ConsumableShopButton");
        Click(Shop + "/Item3/Buy");
        MonsterMenuOutOfMoneyMessage outOfMoney = Menu.outOfMoneyMessage;
        Assert.True(outOfMoney.gameObject.activeSelf);
        Assert.Equal("450", outOfMoney.priceLabel.text);
        Assert.True(outOfMoney.gold.gameObject.activeSelf);
        Assert.False(Menu.purchaseConfirmationMessage.gameObject.activeSelf);

        Profile.economy.AwardCash(1000);
        Click(Shop + "/Item2/Buy");
        Click(Menu.purchaseConfirmationMessage.cancelButton);
        Click(Shop + "/Item3/Buy");
        Click(Menu.purchaseConfirmationMessage.acceptButton);

        Assert.Equal(2, Count(PlayerInventory.Item.Type.SuperPerfect));
        Assert.Equal(3, Count(PlayerInventory.Item.Type.BoostRefill));
        Assert.Equal(550, Profile.economy.Cash);
        Assert.Equal(5000, Profile.economy.PremiumCash);
    }
}
