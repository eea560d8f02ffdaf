/*
 * The tests cover the garage's slot machine: spins paid with free or bought coins, reels stopping
 * by the odds, each prize's payout, and the daily free spins. SetOdds replaces the machine's
 * curves with flat ones that fix the win chance, set the free-spin curve to 1 and give each prize
 * slot a weight. Spin clicks the button and runs two frames, and Reels reads the result sprite of
 * each reel. OpenMachine shortens every slot's spin time so that a spin ends within those frames.
 */
using OBRIFEN;
using UnityEngine;
using Xunit;

public class SlotMachineTests : ShopTest
{
    static MainSlotMachine Machine { get { return Singleton<GameManager>.Instance.m_SlotMachine; } }
    static EconomySystem Economy { get { return Profile.economy; } }

    /// <summary>The machine's odds set for a test: the win chance and each prize's weight.</summary>
    static void SetOdds(float win, params float[] weights)
    {
        // A curve with a single key is flat: it gives the same value at any time it is read.
        Machine.winOverTime = new AnimationCurve(new Keyframe(0, win));
        Machine.freeSpinProba = new AnimationCurve(new Keyframe(0, 1));
        for (int i = 0; i < Machine.gainProbabilities.Length; i++)
            Machine.gainProbabilities[i].probOverTime = new AnimationCurve(new Keyframe(0, i < weights.Length ? weights[i] : 0));
    }

    static void Spin()
    {
        Click("Game/UI/Menu/SlotMachine/Spin");
        Engine.RunFrames(2);
    }

    /// <summary>The symbol each reel stopped on (the middle of its three sprites).</summary>
    static string[] Reels()
    {
        var names = new string[3];
        for (int i = 0; i < 3; i++)
            names[i] = Find("Game/UI/Menu/SlotMachine/Reels/Reel" + (i + 1)).transform.GetChild(2).GetComponent<UISprite>().spriteName;
        return names;
    }

    void OpenMachine()
    {
        Boot();
        ShowGarage();
        Click("Game/UI/Menu/SlotMachineButton");
        // The short spin time lets Spin's two frames be enough for the reels to stop.
        foreach (Slot s in Machine.slots) s.spinTimeSeconds = 0.01f;
    }

    [Fact]
    public void FreeSpinsThenABoughtCoinPayPrizesIntoTheProfile()
    {
        Boot();
        ShowGarage();
        // A new profile starts with 3 free spins and a tutorial hint on the button; opening the
        // machine completes the slot tutorial.
        Assert.Equal(3, Economy.slotFreeCoin);
        Assert.True(Find("Game/UI/Menu/SlotMachineButton/Tutorial").activeSelf);
        Click("Game/UI/Menu/SlotMachineButton");
        Assert.True(Machine.gameObject.activeSelf);
        Assert.True(Profile.tutorialProgression.IsTutorialCompleted("SlotTutorial"));
        Engine.RunFrames(1);
        Assert.Equal("Free spin", Machine.SpinButtonText.text);

        SetOdds(1, 1);
        Click("Game/UI/Menu/SlotMachine/Spin");
        Assert.False(Find("Game/UI/Menu/SlotMachine/Reels/Reel1").activeSelf);
        // This first spin runs at the default spin time, so 2.6 s are played out; the spins after
        // it use the short time.
        Engine.RunSeconds(2.6f);
        Assert.Equal(new[] { "IcoSlotGold", "IcoSlotGold", "IcoSlotGold" }, Reels());
        Assert.Equal("You won gold!", Machine.winText.text);
        foreach (Slot s in Machine.slots) s.spinTimeSeconds = 0.01f;
        Spin();
        Spin();
        Assert.Equal(0, Economy.slotFreeCoin);
        // Three free gold wins bring cash to 1800, 600 for each win.
        Assert.Equal(1800, Economy.Cash);
        Assert.Equal("Spin", Machine.SpinButtonText.text);

        // Bet buys one coin for 10 cash (1800 to 1790), its spin wins 600 more (2390), and four
        // spins are counted in all.
        Click("Game/UI/Menu/SlotMachine/Bet");
        Assert.Equal(1, Economy.slotCoin);
        Assert.Equal(1790, Economy.Cash);
        Spin();
        Assert.Equal(0, Economy.slotCoin);
        Assert.Equal(2390, Economy.Cash);
        Assert.Equal(4, Profile.playerProgression.slotSpinned);

        // Nothing left to spin with: the reels stay still.
        Click("Game/UI/Menu/SlotMachine/Spin");
        Assert.True(Find("Game/UI/Menu/SlotMachine/Reels/Reel1").activeSelf);
        Click("Game/UI/Menu/SlotMachine/Close");
        Assert.Equal(2390, PlayerProfilerManager.Load("default").economy.Cash);
    }

    [Fact]
    public void TheReelsStopByTheOdds()
    {
        UnityEngine.Random.seed = 11;
        OpenMachine();
        // 197 coins plus the 3 free spins give exactly the 200 spins below, all used up by the
        // end.
        Economy.AwardSlotCoin(197);
        // A win chance of 0.5 with gold weighted 3 to the gems' 1: about 100 losses expected, and
        // gold two to four times as often as gems.
        SetOdds(0.5f, 3, 1);
        int gold = 0, gems = 0, lost = 0;
        for (int i = 0; i < 200; i++)
        {
            long cash = Economy.Cash, premium = Economy.PremiumCash;
            Spin();
            string[] reels = Reels();
            // A gold win shows three gold symbols, a gem win shows a gem on the middle reel, and a
            // loss shows outer reels that differ.
            if (Economy.Cash > cash) { gold++; Assert.Equal(new[] { "IcoSlotGold", "IcoSlotGold", "IcoSlotGold" }, reels); }
            else if (Economy.PremiumCash > premium) { gems++; Assert.Equal("IcoSlotGem", reels[1]); }
            else { lost++; Assert.NotEqual(reels[0], reels[2]); }
        }
        Assert.Equal(0, Economy.slotCoin + Economy.slotFreeCoin);
        Assert.InRange(lost, 80, 120);
        Assert.InRange(gold, 2 * gems, 4 * gems);
    }

    [Fact]
    public void EveryPrizeIsPaidAndTheBikeOnlyOnce()
    {
        OpenMachine();
        Economy.AwardSlotCoin(10);
        // Only the gem prize can come up, so one spin gives 1 premium cash.
        SetOdds(1, 0, 1);
        Spin();
        Assert.Equal(1, Economy.PremiumCash);
        SetOdds(1, 0, 0, 1);
        // The item prize may be any of three item types, so their counts are summed before and
        // after the spin.
        int items = Count(PlayerInventory.Item.Type.RocketJump, PlayerInventory.Item.Type.SuperPerfect, PlayerInventory.Item.Type.BoostRefill);
        Spin();
        Assert.Equal(items + 1, Count(PlayerInventory.Item.Type.RocketJump, PlayerInventory.Item.Type.SuperPerfect, PlayerInventory.Item.Type.BoostRefill));
        SetOdds(1, 0, 0, 0, 1, 1);
        Spin();
        Spin();
        Assert.Equal(2 + 2, Count(PlayerInventory.Item.Type.FreeUpgrade, PlayerInventory.Item.Type.FreeMechanic));

        SetOdds(1, 0, 0, 0, 0, 0, 1);
        Spin();
        Assert.True(Profile.vehicleDatabase.IsVehicleUnlocked("BikeTier01Reward"));
        Assert.Equal("You won a bike!", Machine.winText.text);
        // A second spin on the bike prize, with the bike already owned, shows as a loss: the outer
        // reels differ.
        Spin();
        Assert.NotEqual(Reels()[0], Reels()[2]);
    }

    [Fact]
    public void FreeSpinsAreSetToThreeADayAndACoinNeedsItsPrice()
    {
        Boot();
        ShowGarage();
        // Using a coin spends one of the 3 free spins, leaving 2.
        Economy.UseCoin();
        Engine.RunFrames(1);
        Assert.Equal(2, Economy.slotFreeCoin);
        // The free-spin hint waits for the tutorial hint to go.
        Assert.False(Find("Game/UI/Menu/SlotMachineButton/FreeSpins").activeSelf);

        // 23 hours after the last free spin none is added; at 25 hours the count is back to 3.
        SetTimestamp(Economy, "_lastFreeSpinAdded", 23 * 3600);
        Engine.RunFrames(1);
        Assert.Equal(2, Economy.slotFreeCoin);
        SetTimestamp(Economy, "_lastFreeSpinAdded", 25 * 3600);
        Engine.RunFrames(1);
        Assert.Equal(3, Economy.slotFreeCoin);

        Click("Game/UI/Menu/SlotMachineButton");
        Engine.RunFrames(1);
        Assert.True(Find("Game/UI/Menu/SlotMachineButton/FreeSpins").activeSelf);
        // 9 cash is below the coin's price of 10, so Bet buys nothing and the cash stays 9.
        Economy.AwardCash(9);
        Click("Game/UI/Menu/SlotMachine/Bet");
        Assert.Equal(0, Economy.slotCoin);
        Assert.Equal(9, Economy.Cash);
    }
}
