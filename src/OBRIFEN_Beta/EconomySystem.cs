/*
 * Holds the old profile's currency, fuel and purchase counters, which are read from the binary
 * profile stream. Every public setter is empty, so values change only through Load. Transaction
 * records a price and whether it was a premium purchase, stamped with the local time when it is
 * created.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace OBRIFEN_Beta
{
  public class EconomySystem
  {
    public class Transaction
    {
      public BaseItemData itemData;
      public int price;
      public bool premiumPurchase;
      public DateTime date;

      public Transaction(int p, bool prem)
      {
        price = p;
        date = DateTime.Now;
        premiumPurchase = prem;
      }
    }

    private int _currentFuel;
    private long _cash;
    private long _lifetimecashearned;
    private long _premiumcash;
    private long _slotcoin;
    private long _slotfreecoin;
    private long _lifetimepremiumcashearned;
    private long _lastFuelAddTime;
    private long _lastRealMoneyPurchaseTime;
    private int _realMoneyTuneUp;
    private long _lastFreeSpinAdded;

    private List<Transaction> transactionLog = new List<Transaction>();

    public int currentFuel
    {
      get { return _currentFuel; }
      set { }
    }

    public long Cash
    {
      get { return _cash; }
      set { }
    }

    public long lifeTimeCashEarned
    {
      get { return _lifetimecashearned; }
    }

    public long PremiumCash
    {
      get { return _premiumcash; }
      set { }
    }

    public long SlotCoin
    {
      get { return _slotcoin; }
      set { }
    }

    public long SlotFreeCoin
    {
      get { return _slotfreecoin; }
      set { }
    }

    public long lastFreeSpin
    {
      get { return _lastFreeSpinAdded; }
      set { }
    }

    public long lifeTimePremiumCashEarned
    {
      get { return _lifetimepremiumcashearned; }
    }

    public long lastFuelAddTime
    {
      get { return _lastFuelAddTime; }
      set { }
    }

    public long lastRealMoneyPurchaseTime
    {
      get { return _lastRealMoneyPurchaseTime; }
      set { }
    }

    public int realMoneyTuneUp
    {
      get { return _realMoneyTuneUp; }
      set { }
    }

    /// <summary>
    /// Reads 48 bytes in this fixed order: fuel as Int32, then five Int64 values (cash, lifetime
    /// cash, premium cash, lifetime premium cash, last fuel time), then the real-money tune-up
    /// count as Int32. Fields not read here keep their default of zero. The order must match the
    /// stream exactly, or every later section of the profile is misread.
    /// </summary>
    public void Load(BinaryReader br)
    {
      _currentFuel = br.ReadInt32();
      _cash = br.ReadInt64();
      _lifetimecashearned = br.ReadInt64();
      _premiumcash = br.ReadInt64();
      _lifetimepremiumcashearned = br.ReadInt64();
      _lastFuelAddTime = br.ReadInt64();
      _realMoneyTuneUp = br.ReadInt32();
    }
  }
}
