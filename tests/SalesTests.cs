/*
 * The tests drive SalesAndPromotionsManager. OnRaceFinished counts races outside the tutorial
 * toward an offer, the offer shows in the popup with its discount, and buying the offered item
 * ends it. Press sends NGUI's OnPress to a popup button and runs a frame. BootAndRace makes a
 * player past the tutorial with Bike01 equipped and feeds empty race stats. The data's AddNewOffer
 * raises an item's discount on each showing, and FilterByDiscountedCount picks items by how often
 * they were offered.
 */
using OBRIFEN;
using UnityEngine;
using Xunit;

public class SalesTests : ShopTest
{
    static SalesAndPromotionsManager Sales { get { return Singleton<SalesAndPromotionsManager>.Instance; } }
    static SalesAndPromotionsPopup Popup { get { return Sales.m_SalesPopup; } }

    static void Press(UIEventTrigger button)
    {
        // true is the pressed state; DontRequireReceiver keeps the send quiet when nothing on the
        // button handles it.
        button.gameObject.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
        Engine.RunFrames(1);
    }

    /// <summary>A player past the tutorial, with a bike; n races finished (RaceManager.FinalizeRace's
    /// call).</summary>
    void BootAndRace(int races)
    {
        Boot();
        // Outside the tutorial, since tutorial races do not count toward an offer, as the last
        // test checks.
        Profile.tutorialProgression.tutorialModeActive = false;
        Profile.vehicleDatabase.UnlockVehicle("Bike01");
        Profile.vehicleDatabase.EquipVehicle("Bike01");
        for (int i = 0; i < races; i++) Sales.OnRaceFinished(new RaceManager.RaceSessionStats());
        Engine.RunFrames(1);
    }

    [Fact]
    public void AnOfferComesAfterTheRacesShowsItsDiscountAndEndsWhenBought()
    {
        // A fixed seed so the random choices behind the offer repeat from run to run.
        UnityEngine.Random.seed = 3;
        BootAndRace(5);
        ShowRaceSelection();
        // Five races are not yet enough; the sixth below brings the offer.
        Assert.Null(Sales.m_ActiveOffer);
        Assert.False(Popup.gameObject.activeSelf);

        Sales.OnRaceFinished(new RaceManager.RaceSessionStats());
        Engine.RunFrames(1);
        SalesAndPromotionsOffer offer = Sales.m_ActiveOffer;
        Assert.NotNull(offer);
        Assert.True(Popup.gameObject.activeSelf);
        Assert.Equal(20, offer.m_Discount);
        string kind = offer.m_Type == SalesAndPromotionsOffer.eType.Bike ? "bike" : "costume";
        Assert.Equal("Special offer: get this " + kind + " with a 20% discount!", Popup.m_Message.text);
        Assert.Equal("Buy now", Popup.m_YesButton.text);

        // Accepted: the dealer (or the costume screen) opens on the item and shows the sale price.
        Press(Popup.m_YesButtonEventTrigger);
        Engine.RunFrames(2);
        bool bike = offer.m_Type == SalesAndPromotionsOffer.eType.Bike;
        string screen = bike ? "Game/UI/Menu/BikeDealer/Buy" : "Game/UI/Menu/Customize/Buy";
        int full = bike ? (int)GameManagerBike(offer.m_Item).Price_Gem : (int)Costume(offer.m_Item).Gem_cost;
        Assert.Equal(bike ? MenuMainScript.MenuState.BikeDealerStart : MenuMainScript.MenuState.MonsterCustomizing, Menu.menuState);
        // The sale price is the full price times 0.8, truncated: 125 gems shows 100, and 99 shows
        // 79.
        Assert.Equal(((int)(full * 0.8)).ToString(), Find(screen + "/Single/Price").GetComponent<UILabel>().text);
        Assert.Equal("-20%", Find(screen + "/Sale/Label").GetComponent<UILabel>().text);

        // Buying something else leaves the offer; buying the item ends it.
        Sales.OnPurchase("SomethingElse");
        Assert.Same(offer, Sales.m_ActiveOffer);
        Sales.OnPurchase(offer.m_Item);
        Assert.Null(Sales.m_ActiveOffer);
        Assert.Equal(0, Sales.GetDiscountPercentage());
    }

    [Fact]
    public void BackingOutAsksAgainThenEndsTheOffer()
    {
        // Six races bring the offer up on the race selection screen, so its No button can be
        // pressed.
        BootAndRace(6);
        ShowRaceSelection();
        Press(Popup.m_NoButtonEventTrigger);
        // The wait gives the popup time to switch to its confirm message.
        Engine.RunSeconds(0.6f);
        Assert.Equal("Are you sure? This offer will not come back.", Popup.m_Message.text);
        Assert.Equal("Close the offer", Popup.m_YesButton.text);

        Press(Popup.m_YesButtonEventTrigger);
        Assert.Null(Sales.m_ActiveOffer);
        Assert.False(Popup.gameObject.activeSelf);
    }

    [Fact]
    public void EachShowingOfAnItemRaisesItsDiscount()
    {
        Boot();
        Engine.RunFrames(1);
        SalesAndPromotionsData data = Sales.m_Data;
        // The same item gets 20, then 30, then 50 on each later showing, and stays at 50; a
        // different item starts again at 20.
        Assert.Equal(20, data.AddNewOffer("Bike02", SalesAndPromotionsOffer.eType.Bike).m_Discount);
        Assert.Equal(30, data.AddNewOffer("Bike02", SalesAndPromotionsOffer.eType.Bike).m_Discount);
        Assert.Equal(50, data.AddNewOffer("Bike02", SalesAndPromotionsOffer.eType.Bike).m_Discount);
        Assert.Equal(50, data.AddNewOffer("Bike02", SalesAndPromotionsOffer.eType.Bike).m_Discount);
        Assert.Equal(20, data.AddNewOffer("Costume03", SalesAndPromotionsOffer.eType.Costume).m_Discount);

        // Items offered least often come first: every other purchasable bike before Bike02 again.
        var bikes = Singleton<GameManager>.Instance.playerBikeData.GetListOfPurchasableBikes(1);
        // Bike02, offered four times, is not among the bikes with count 0, and no bike has a count
        // of 3.
        Assert.DoesNotContain(bikes.Find(b => b.Prefab_Name == "Bike02"), data.FilterByDiscountedCount(bikes, 0));
        Assert.Empty(data.FilterByDiscountedCount(bikes, 3));
    }

    [Fact]
    public void TutorialRacesDoNotCountAndTheCountdownRestartsFromTheSetting()
    {
        Boot();
        Engine.RunFrames(1);
        // Still in the tutorial after Boot, so ten races leave the countdown at 5.
        for (int i = 0; i < 10; i++) Sales.OnRaceFinished(new RaceManager.RaceSessionStats());
        Assert.Equal(5, Sales.m_Data.m_OfferTimeout);

        Profile.tutorialProgression.tutorialModeActive = false;
        // Outside the tutorial with the frequency set to 2, the test expects the countdown to be
        // back at 2 after six races.
        Sales.m_PopupFrequency = 2;
        for (int i = 0; i < 6; i++) Sales.OnRaceFinished(new RaceManager.RaceSessionStats());
        Assert.Equal(2, Sales.m_Data.m_OfferTimeout);
    }

    static Entity_Bike_Basic_Info.BikeElement GameManagerBike(string name)
    {
        return Singleton<GameManager>.Instance.playerBikeData.GetBikeByName(name);
    }

    static MonsterPlayerCostumeListImporter.CostumeElement Costume(string name)
    {
        return Singleton<GameManager>.Instance.costumeData.costumeDictionary[name];
    }
}
