/*
 * Runs a reel slot machine on the active profile's economy. Bet buys slot coins with cash, and
 * Play, or PlayFreeSpin while free spins remain, spends one and rolls a win chance from curves
 * keyed by the player's spin count. On a win, a weighted draw picks the prize; on a loss, RunLost
 * picks a layout. The chosen result handler waits in winDelegate, and Update runs it once every
 * reel reports ready, so the reward appears after the reels stop. Open must run before Bet, Play
 * or Close because it creates the stats those methods count into.
 */
using UnityEngine;

public class MainSlotMachine : MonoBehaviour
{
    /// <summary>
    /// Cash taken by each successful Bet for one slot coin.
    /// </summary>
    public int betPrice = 10;

    public AnimationCurve winOverTime; // Win probability function of iteration
    public AnimationCurve winMultiplicator; // Win probability multiplicator

    public AnimationCurve freeSpinProba; // Free spin proba depending on how much free spin remaining

    public string vehicleName = "Bike35";
    /// <summary>
    /// RunSpins passes a prize index straight to SpinTo, and RunLost draws rows from the same
    /// range, so the order of this array also sets the reel rows.
    /// </summary>
    public GainProbability[] gainProbabilities; // List of probable gain and probability
    public Slot[] slots; // A lame slot

    /// <summary>
    /// Pending result handler. It is set when a spin starts and is run and cleared in Update once
    /// all reels are ready; null means nothing is pending.
    /// </summary>
    EventDelegate winDelegate;

    public UILabel CoinIndicator; // ref to GuiObject
    public UILabel winText;
    public UILabel loseText;
    public UILabel SpinButtonText;

    /// <summary>
    /// Per-session counters. Open replaces them and Close reports them, so Bet, RunSpins, RunLost
    /// and the Win methods rely on Open having run first.
    /// </summary>
    SlotsStats m_Stats;
    bool m_TestRunning = false;

    // Use this for initialization
    void Start()
    {
        CoinIndicator.text = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotCoin.ToString();

        // Initialize posisitons of slots relative to probabilities
        for (int i = 0; i < slots.Length; ++i) slots[i].Initialise(gainProbabilities);

        // Bike already unlocked : remove that from gain proba list
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.IsVehicleUnlocked(vehicleName))
            RemoveBikeProba();

        UpdateSpinButtonText();
    }

    /// <summary>
    /// Static, so it can run without a slot machine instance. It refills free spins when
    /// lastFreeSpin is zero or at least one whole day has passed since it.
    /// </summary>
    public static void UpdateFreeSpinRefill()
    {
        long nowTicks = System.DateTime.Now.Ticks; // Get current time in Ticks
        long lastlogin = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.lastFreeSpin; // Get last login from profile

        // Compare in seconds
        // https://msdn.microsoft.com/fr-fr/library/system.datetime.ticks(v=vs.110).aspx
        long ticksFromLastLogin = nowTicks - lastlogin;
        // Integer division drops fractions: 90,000 seconds gives 1 day and refills, 86,399 gives 0
        // and does not, and a time before lastFreeSpin gives a negative count and no refill.
        long seconds = MonsterUtility.TicksToSeconds(ticksFromLastLogin);

        // Free spin refill
        if (lastlogin == 0 || (seconds / 60 / 60 / 24) >= 1) // equal greater than 1 day
        {
            Singleton<MonsterProfileManager>.Instance.activeProfile.economy.RefillFreeSpin();
        }
    }

    // The game style is different than just clicking SPIN
    public void UpdateSpinButtonText()
    {
        // Play takes free spins first, so the label reads free spin whenever any remain.
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotFreeCoin > 0) SpinButtonText.text = MonsterUtility.Localize("Slot/loc_freespin");
        else SpinButtonText.text = MonsterUtility.Localize("Slot/loc_spin");
    }

    public void Open()
    {
        gameObject.SetActive(true);
        // Hides the win banner, the label's grandparent, left over from an earlier session.
        winText.transform.parent.parent.gameObject.SetActive(false);

        // Replacing the stats here makes each Open-to-Close span one analytics record.
        m_Stats = new SlotsStats();
        UpdateSpinButtonText();
    }

    /// <summary>
    /// Hides the machine, logs this session's counters as one "Slots" event, saves the profile and
    /// then asks for an ad.
    /// </summary>
    public void Close()
    {
        gameObject.SetActive(false);

        System.Collections.Generic.Dictionary<string, string> slotStats = new System.Collections.Generic.Dictionary<string, string>();
        slotStats.Add("Coins", m_Stats.m_Coins.ToString());
        slotStats.Add("Spins", m_Stats.m_Spins.ToString());
        slotStats.Add("FreeSpins", m_Stats.m_FreeSpins.ToString());
        slotStats.Add("WinGold", m_Stats.m_WinGold.ToString());
        slotStats.Add("WinGem", m_Stats.m_WinGem.ToString());
        slotStats.Add("WinConsumablePerfect", m_Stats.m_WinConsumablePerfect.ToString());
        slotStats.Add("WinConsumableBooster", m_Stats.m_WinConsumableBooster.ToString());
        slotStats.Add("WinConsumableNitro", m_Stats.m_WinConsumableNitro.ToString());
        slotStats.Add("WinMechanic", m_Stats.m_WinMechanic.ToString());
        slotStats.Add("WinBike", m_Stats.m_WinBike.ToString());
        MainAnalytics.Log("Slots", slotStats, false);

        // Important save some money!
        Singleton<MonsterProfileManager>.Instance.SaveProfile();

        Singleton<AddsManager>.Instance.ShowAddObeyTimer("SlotMachineClose");
    }

    /// <summary>
    /// True only when every slot is ready; an empty slots array also counts as ready.
    /// </summary>
    bool IsReady()
    {
        for (int i = 0; i < slots.Length; ++i)
            if (!slots[i].IsReady())
                return false;

        return true;
    }

    /// <summary>
    /// The prize index is also the row every reel spins to, which lines the reels up on the
    /// matching symbol; the award itself fires later from Update.
    /// </summary>
    private void RunSpins(int probabilityNumber)
    {
        // Set who will get the award
        winDelegate = gainProbabilities[probabilityNumber].getAward;

        // All column are spinning!
        for (int i = 0; i < slots.Length; ++i) slots[i].SpinTo(probabilityNumber);

        m_Stats.m_Spins++;
    }

    /// <summary>
    /// Free-spin path, reached from Play when slotFreeCoin is above zero. It uses the same
    /// two-stage draw as Play, but the win chance is also scaled by freeSpinProba evaluated at the
    /// remaining free spins.
    /// </summary>
    public void PlayFreeSpin()
    {
        loseText.transform.parent.parent.gameObject.SetActive(false);
        winText.transform.parent.parent.gameObject.SetActive(false);

        Singleton<MonsterProfileManager>.Instance.activeProfile.economy.UseCoin(); // Only remove 1 coin
        Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.SpinSlot(); // Flag that i played this
        CoinIndicator.text = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotCoin.ToString(); // Update text

        float rand = UnityEngine.Random.Range(0.0f, 1.0f);
        long currentIteration = Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.slotSpinned;

        Debug.LogWarning("Iteration" + currentIteration + "Win probability : " +
               (winOverTime.Evaluate(currentIteration) * winMultiplicator.Evaluate(currentIteration) *
               freeSpinProba.Evaluate(Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotFreeCoin) * 100) + "%. Dice : " + (rand * 100) + "%.");

        // Example: curve values 0.5, 0.8 and 0.5 multiply to 0.2, so a roll of 0.15 goes to the
        // prize draw and a roll of 0.3 goes to RunLost.
        if (rand < (winOverTime.Evaluate(currentIteration) * winMultiplicator.Evaluate(currentIteration)
            * freeSpinProba.Evaluate(Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotFreeCoin)))
        {
            float sumWeight = 0;
            for (int i = 0; i < gainProbabilities.Length; ++i)
                sumWeight += gainProbabilities[i].probOverTime.Evaluate(currentIteration)
                                        * gainProbabilities[i].probMultiplicator.Evaluate(currentIteration);

            float rand2 = UnityEngine.Random.Range(0.0f, sumWeight);

            for (int i = 0; i < gainProbabilities.Length; ++i)
            {
                if (rand2 < gainProbabilities[i].probOverTime.Evaluate(currentIteration)
                                * gainProbabilities[i].probMultiplicator.Evaluate(currentIteration))
                {
                    RunSpins(i);
                    return;
                }
                rand2 -= gainProbabilities[i].probOverTime.Evaluate(currentIteration)
                                * gainProbabilities[i].probMultiplicator.Evaluate(currentIteration);
            }
        }

        // Also reached when the weighted loop picks nothing, as when every weight is zero and
        // rand2 is 0.
        RunLost();
    }

    /// <summary>
    /// Spin button entry. It returns without effect while any reel is still spinning or when both
    /// coin counts are zero.
    /// </summary>
    public void Play()
    {
        loseText.transform.parent.parent.gameObject.SetActive(false);
        winText.transform.parent.parent.gameObject.SetActive(false);

        // Probably not the right place for that, but without time or reset the game, the slot machine will not be able to run..
        if (!IsReady() || (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotCoin <= 0 && Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotFreeCoin <= 0))
            return;

        //Only use free spin if exist!
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotFreeCoin > 0)
        {
            PlayFreeSpin();
            return;
        }

        // Get user registered magic random value - Current iteration - This is our input in the win probability function
        long currentIteration = Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.slotSpinned;

        // The iteration was read before SpinSlot, so the curves use the count from before this
        // spin.
        Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.SpinSlot(); // Flag that i played this
        Singleton<MonsterProfileManager>.Instance.activeProfile.economy.UseCoin(); // Only remove 1 coin

        CoinIndicator.text = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotCoin.ToString(); // Update text

        float rand = UnityEngine.Random.Range(0.0f, 1.0f); // Do the dice!
        Debug.LogWarning("Iteration" + currentIteration + "Win probability : " +
        (winOverTime.Evaluate(currentIteration) * winMultiplicator.Evaluate(currentIteration) * 100) + "%. Dice : " + (rand * 100) + "%.");

        // Random.Range(0, 1) spans 0 to 1, so a product above 1 always wins and a product of 0
        // never does.
        if (rand < winOverTime.Evaluate(currentIteration) * winMultiplicator.Evaluate(currentIteration)) // Lucky day!
        {
            // Get total probability relative to iteration
            float sumWeight = 0;
            // Weighted draw example: weights 2, 1 and 1 sum to 4. A rand2 of 2.5 fails index 0,
            // drops to 0.5 after subtracting 2, and is then below 1, so index 1 wins.
            for (int i = 0; i < gainProbabilities.Length; ++i)
                sumWeight += gainProbabilities[i].probOverTime.Evaluate(currentIteration)
                                        * gainProbabilities[i].probMultiplicator.Evaluate(currentIteration);
            // Get special dice
            float rand2 = UnityEngine.Random.Range(0.0f, sumWeight);

            for (int i = 0; i < gainProbabilities.Length; ++i)
            {
                if (rand2 < gainProbabilities[i].probOverTime.Evaluate(currentIteration)
                                * gainProbabilities[i].probMultiplicator.Evaluate(currentIteration))
                {
                    RunSpins(i);
                    return;
                }
                rand2 -= gainProbabilities[i].probOverTime.Evaluate(currentIteration)
                                * gainProbabilities[i].probMultiplicator.Evaluate(currentIteration);
            }
        }

        RunLost();
    }

    /// <summary>
    /// Only a successful Purchase of betPrice adds one slot coin and counts it; a failed purchase
    /// changes nothing.
    /// </summary>
    public void Bet()
    {
        // Check if user has enough cash
        if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Purchase(betPrice, false))
        {
            // Add one coin to the pile!
            Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardSlotCoin(1);
            CoinIndicator.text = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotCoin.ToString(); // Update text

            m_Stats.m_Coins++;
        }
    }

    /// <summary>
    /// Lays out a losing spin, with the first reel and the second reel each placed at random.
    /// </summary>
    void RunLost()
    {
        // Random row for column 1
        int startRow = UnityEngine.Random.Range(0, gainProbabilities.Length);

        slots[0].SpinTo(startRow);
        slots[1].SpinTo(UnityEngine.Random.Range(0, gainProbabilities.Length)); // 100% random
        // The offset from Range(1, n - 1) is 1 to n - 2, so this reel never matches the first one.
        // With 6 prizes and startRow 4, it lands on 5, 0, 1 or 2.
        slots[2].SpinTo((startRow + UnityEngine.Random.Range(1, gainProbabilities.Length - 1)) % gainProbabilities.Length);

        // Lost does nothing, but setting it keeps the Update handshake the same, so the spin
        // button text still refreshes after a loss.
        winDelegate = new EventDelegate(this, "Lost");

        m_Stats.m_Spins++;
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshed every frame, so coin changes made elsewhere also show.
        CoinIndicator.text = Singleton<MonsterProfileManager>.Instance.activeProfile.economy.slotCoin.ToString(); // Update text

        for (int i = 0; i < slots.Length; ++i)
            slots[i].Update();

        // A delegate to get the awards once slot machine is ready
        if (IsReady() && winDelegate != null)
        {
            UpdateSpinButtonText(); // Update SPIN|FREE SPIN button
            // Clearing right after Execute means each spin's result runs once.
            winDelegate.Execute();
            winDelegate = null;
        }
    }

    public void WinGold()
    {
        winText.transform.parent.parent.gameObject.SetActive(true);
        winText.text = MonsterUtility.Localize("Slot/loc_won_gold");
        // Saved at once, so the prize persists even if Close is never reached; the other Win
        // methods do the same.
        Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardCash(600);
        Singleton<MonsterProfileManager>.Instance.SaveProfile();

        m_Stats.m_WinGold++;
    }

    public void WinGem()
    {
        winText.transform.parent.parent.gameObject.SetActive(true);
        winText.text = MonsterUtility.Localize("Slot/loc_won_gem");
        Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardPremiumCash(1);
        Singleton<MonsterProfileManager>.Instance.SaveProfile();

        m_Stats.m_WinGem++;
    }

    public void WinConsumable() // Three consumables
    {
        winText.transform.parent.parent.gameObject.SetActive(true);

        // The int overload excludes 3, so 0, 1 and 2 come up with equal odds and exactly one
        // consumable is granted.
        int enumRand = UnityEngine.Random.Range(0, 3);

        if (enumRand == 0)
        {
            winText.text = MonsterUtility.Localize("Slot/loc_won_consumable_booster");
            Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.AddItem(OBRIFEN.PlayerInventory.Item.Type.RocketJump, 1);

            m_Stats.m_WinConsumableBooster++;
        }
        else if (enumRand == 1)
        {
            winText.text = MonsterUtility.Localize("Slot/loc_won_consumable_perfect");
            Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.AddItem(OBRIFEN.PlayerInventory.Item.Type.SuperPerfect, 1);

            m_Stats.m_WinConsumablePerfect++;
        }
        else if (enumRand == 2)
        {
            winText.text = MonsterUtility.Localize("Slot/loc_won_consumable_nitro");
            Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.AddItem(OBRIFEN.PlayerInventory.Item.Type.BoostRefill, 1);

            m_Stats.m_WinConsumableNitro++;
        }

        Singleton<MonsterProfileManager>.Instance.SaveProfile();
    }

    public void WinUpgrade()
    {
        winText.transform.parent.parent.gameObject.SetActive(true);
        winText.text = MonsterUtility.Localize("Slot/loc_won_parts");
        Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.AddItem(OBRIFEN.PlayerInventory.Item.Type.FreeUpgrade, 1);
        Singleton<MonsterProfileManager>.Instance.SaveProfile();

        m_Stats.m_WinUpgrade++;
    }

    public void WinMecanic()
    {
        winText.transform.parent.parent.gameObject.SetActive(true);
        winText.text = MonsterUtility.Localize("Slot/loc_won_tune");
        Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.AddItem(OBRIFEN.PlayerInventory.Item.Type.FreeMechanic, 1);
        Singleton<MonsterProfileManager>.Instance.SaveProfile();

        m_Stats.m_WinMechanic++;
    }

    public void WinBike()
    {
        winText.transform.parent.parent.gameObject.SetActive(true);
        winText.text = MonsterUtility.Localize("Slot/loc_won_bike");
        Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.UnlockVehicle(vehicleName);
        // Takes the bike out of the prize pool so it cannot be won a second time.
        RemoveBikeProba();
        Singleton<MonsterProfileManager>.Instance.SaveProfile();

        m_Stats.m_WinBike++;
    }

    /// <summary>
    /// Matches entries by the Name "Special Bike". An empty curve takes its weight, probOverTime
    /// times probMultiplicator, out of the draw in Play and PlayFreeSpin.
    /// </summary>
    private void RemoveBikeProba()
    {
        // Find bike in the gain
        for (int i = 0; i < gainProbabilities.Length; i++)
        {
            if (gainProbabilities[i].Name == "Special Bike")
                gainProbabilities[i].probOverTime = new AnimationCurve();
        }
    }

    // Default function if no reward is activated
    public void Lost() { }

    /// <summary>
    /// Simulation coroutine. It makes the reels nearly instant, grants 10,000 slot coins and runs
    /// Play that many times, so the stats show the real prize spread.
    /// </summary>
    System.Collections.IEnumerator TestSlots()
    {
        m_TestRunning = true;

        foreach (Slot s in slots)
        {
            s.spinTimeSeconds = 0.01f;
        }

        int loops = 10000;

        Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardSlotCoin(loops);

        for (int i = 0; i < loops; ++i)
        {
            Play();

            // Waiting here lets Update pay out the pending result before the next Play; Play would
            // return early anyway while reels are busy.
            while (!IsReady())
                yield return new WaitForEndOfFrame();

            winText.gameObject.SetActive(false);
        }

        m_TestRunning = false;

        yield break;
    }
}
