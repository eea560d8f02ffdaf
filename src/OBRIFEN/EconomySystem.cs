/*
 * Holds the player's currencies, fuel, slot coins and purchase timers, persisted through
 * Newtonsoft JSON via private [JsonProperty] fields. The public properties only read those fields,
 * and their setters discard any assigned value, so balances change only through the Award,
 * Purchase, Use and Add methods. Each cash or premium award adds to both the balance and a
 * lifetime total. Purchase compares those two totals to unlock spending achievements.
 * ApplyOldProfile copies the balances from a beta-format economy object.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace OBRIFEN {
	[System.Serializable]
    public class EconomySystem
    {

        #region Beta_Back_Compatibility
        /// <summary>
        /// Copies each stored field one to one from the beta economy; the return value is always 0.
        /// </summary>
        public int ApplyOldProfile(PlayerProfile pp, OBRIFEN_Beta.EconomySystem economy) {
                _currentFuel = economy.currentFuel;
                _cash = economy.Cash;
                _lifetimecashearned = economy.lifeTimeCashEarned;
                _premiumcash = economy.PremiumCash;
                _slotcoin = economy.SlotCoin;
                _slotfreecoin = economy.SlotFreeCoin;
                _lifetimepremiumcashearned = economy.lifeTimePremiumCashEarned;
                _lastFuelAddTime = economy.lastFuelAddTime;
                _lastRealMoneyPurchaseTime = economy.lastRealMoneyPurchaseTime;
                _realMoneyTuneUp = economy.realMoneyTuneUp;
                _lastFreeSpinAdded = economy.lastFreeSpin;

                return 0;
            }
        #endregion

        /// <summary>
        /// One purchase record; the constructor stamps local time and leaves itemData unset.
        /// </summary>
        public class Transaction {
			public BaseItemData itemData;
			public int price;
			public bool premiumPurchase;
			public System.DateTime date;
			public Transaction(int p, bool prem) {
				price = p;
				date = System.DateTime.Now;
				premiumPurchase = prem;
			}
		}
		
		[JsonProperty]
		int _currentFuel;
		[JsonIgnore]
		public int currentFuel {
			get { return _currentFuel; }
			set {}
		}

				
		[JsonProperty]
		long _cash;
		
		[JsonIgnore]
		public long Cash {
			get { return _cash; }
			set {}
		}

        [JsonProperty]
        long _lifetimecashearned;

        [JsonIgnore]
        public long lifeTimeCashEarned
        {
            get { return _lifetimecashearned; }
        }
				
		[JsonProperty]
		long _premiumcash;
		[JsonIgnore]
		public long PremiumCash {
			get { return _premiumcash; }
			set {}
		}
				
		[JsonProperty]
		long _slotcoin;
		[JsonIgnore]
		public long slotCoin {
			get { return _slotcoin; }
			set {}
		}
				
		[JsonProperty]
		long _slotfreecoin;
		[JsonIgnore]
		public long slotFreeCoin {
			get { return _slotfreecoin; }
			set {}
		}
				
		[JsonProperty]
		long _lastFreeSpinAdded;
		[JsonIgnore]
		public long lastFreeSpin {
			get { return _lastFreeSpinAdded; }
			set {}
		}
		
		[JsonProperty]
        long _lifetimepremiumcashearned;
		
		[JsonIgnore]
		public long lifeTimePremiumCashEarned {
			get { return _lifetimepremiumcashearned; }
		}

        [JsonProperty]
        long _lastFuelAddTime;
		[JsonIgnore]
		public long lastFuelAddTime {
			get { return _lastFuelAddTime; }
			set {}
		}

        [JsonProperty]
        long _lastRealMoneyPurchaseTime;
		[JsonIgnore]
		public long lastRealMoneyPurchaseTime {
			get { return _lastRealMoneyPurchaseTime; }
			set {}
		}

        [JsonProperty]
        int _realMoneyTuneUp;
		[JsonIgnore]
		public int realMoneyTuneUp {
			get { return _realMoneyTuneUp; }
			set {}
		}


        /// <summary>
        /// This field is private and has no [JsonProperty], so Newtonsoft skips it and the log
        /// exists only for the running session.
        /// </summary>
        List<Transaction> transactionLog = new List<Transaction>();
				
		[JsonProperty]
		public List<string> m_UsedVoucherCodes = new List<string>();
				
		/// <summary>
		/// Overwrites instead of adding, so any leftover free coins become exactly 3; the time is
		/// stored as DateTime ticks like the other timestamps.
		/// </summary>
		public void RefillFreeSpin() {
			_lastFreeSpinAdded = System.DateTime.Now.Ticks;
			_slotfreecoin = 3 ;
		}

        public void Reset()
        {
            _currentFuel = 0;
            _cash = 0;
            _lifetimecashearned = 0;
            _premiumcash = 0;
            _slotcoin = 0;
            _slotfreecoin = 0;
            _lifetimepremiumcashearned = 0;
            lastFuelAddTime = 0;
            _lastRealMoneyPurchaseTime = 0;
            _realMoneyTuneUp = 0;
            _lastFreeSpinAdded = 0;
        }

        /// <summary>
        /// amount is not used; every real-money purchase sets the tune-up count to exactly two,
        /// replacing any unused ones.
        /// </summary>
        public void OnRealMoneyPurchase(int amount)
        {
            _lastRealMoneyPurchaseTime = System.DateTime.Now.Ticks;
            _realMoneyTuneUp = 2;
        }
		
		public bool UseRMPTuneUp() {
			if(_realMoneyTuneUp>0){
				_realMoneyTuneUp--;
				return true;
			}
			return false;
		}
		
		public void AwardCash(int toadd)
		{
            // Negative amounts are logged and ignored, so they can never lower a balance or a
            // lifetime total.
            if (toadd < 0)
            {
                Debug.LogError("Trying to award negative cash");
                return;
            }
			_cash += toadd;
			_lifetimecashearned += toadd;
		}
				
		public void AwardPremiumCash(int toadd)
		{
            if (toadd < 0)
            {
                Debug.LogError("Trying to award negative PREMIUM cash");
                return;
            }
			_premiumcash += toadd;
			_lifetimepremiumcashearned += toadd;
		}
		
		public void AwardSlotCoin(int toadd)
		{
            if (toadd < 0)
            {
                Debug.LogError("Trying to award negative slot coins");
                return;
            }
			// Slot coins have no lifetime counter, unlike cash and premium cash.
			_slotcoin += toadd;			
		}
		
		public void AwardFreeSlotCoin(int toadd)
		{
            if (toadd < 0)
            {
                Debug.LogError("Trying to award negative free slot coins");
                return;
            }
			_slotfreecoin += toadd;			
		}	

		/// <summary>
		/// A price equal to the balance passes; only the currency chosen by premium is checked.
		/// </summary>
		public bool canPurchase(int price, bool premium) {
            if (premium) {
                if (PremiumCash >= price) return true;
			}
            else if (Cash >= price) {
                return true;
            }
			
			return false;
		}

		public bool Purchase(int price, bool premium)
		{			
			bool bCanBuy = canPurchase(price, premium);
			if(!bCanBuy) {
				return false;
			}
			
			if(premium) {
				_premiumcash-=price;				
			}
			else {
				_cash-=price;	
			}
            transactionLog.Add(new Transaction(price, premium));
			// Lifetime earned minus current balance is the total spent. Earning 1,200,000 and
			// holding 150,000 gives 1,050,000, which unlocks the achievement. Both checks run
			// after every purchase, whichever currency was used.
			if( (_lifetimecashearned - _cash) >= 1000000){
				Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_BigSpender");
			}
			if( (_lifetimepremiumcashearned - _premiumcash) >= 200) {
				Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_Gemtastic");
			}

			return true;
		}
				
		public bool HasEnoughFuel(int requirement) {
			if(_currentFuel >= requirement) return true ;
			return false;
		}

		/// <summary>
		/// Returns false only when both coin pools are empty.
		/// </summary>
		public bool UseCoin() {
			if(_slotfreecoin>0){ //use slotfreecoin first 
				_slotfreecoin--;
                return true;
            }
            else if (_slotcoin > 0)
            { //then use the slotcoin that's purchased
				_slotcoin--;
                return true;
            }

			return false;
		}			

        public bool UseFuel(int f)
        {
            if (HasEnoughFuel(f))
            {
                _currentFuel -= f;
                return true;
            }

            return false;
        }

        public void AddFuel(int f, int max, bool resettimestamp)
        {
            _currentFuel += f;
            // Clamps after adding: 8 fuel plus 5 with max 10 leaves 10, and a total already above
            // max drops to max.
            _currentFuel = System.Math.Min(_currentFuel, max);
            // Callers choose whether this addition restarts the time measured from
            // _lastFuelAddTime.
            if (resettimestamp) _lastFuelAddTime = System.DateTime.Now.Ticks;
        }
    }
}
