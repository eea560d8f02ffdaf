using UnityEngine;
using System;
using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// Example of the SOOMLA event handlers
/// 
/// In this demo we set up a default event handler in the Start() method.  But you can 
/// use this class or a standalone copy of this class to handle events in different contexts.
/// This gives you a lot of flexability.
/// 
/// </summary>
namespace Soomla.Store.Example {
	/// <summary>
	/// Subscribes every handler once in its constructor. Only onItemPurchased and the two restore
	/// handlers change any state; the rest just log.
	/// </summary>
	public class SoomlaEventHandler {
		
		/// <summary>
		/// True between the restore start and finish events. While it is true, currency pack
		/// purchases are not credited.
		/// </summary>
		private bool m_RestoringPurchases = false;
		
		public SoomlaEventHandler() {
			// you can use this SoomlaEventHandler class to catch event fired
			// by the SOOMLA SDK.
			// The "+" pattern allows for multiple observers
			
			// MarketItems Events
			StoreEvents.OnMarketPurchase += onMarketPurchase;
			StoreEvents.OnMarketRefund += onMarketRefund;
		
			// Virtual Items Events
			StoreEvents.OnItemPurchased += onItemPurchased;
			StoreEvents.OnGoodEquipped += onGoodEquipped;
			StoreEvents.OnGoodUnEquipped += onGoodUnequipped;
			StoreEvents.OnGoodUpgrade += onGoodUpgrade;
			
			// Billing Events
			StoreEvents.OnBillingSupported += onBillingSupported;
			StoreEvents.OnBillingNotSupported += onBillingNotSupported;
			StoreEvents.OnMarketPurchaseStarted += onMarketPurchaseStarted;
			StoreEvents.OnItemPurchaseStarted += onItemPurchaseStarted;
			
			// Errors
			StoreEvents.OnUnexpectedErrorInStore += onUnexpectedErrorInStore;
			
			// Balance Events
			StoreEvents.OnCurrencyBalanceChanged += onCurrencyBalanceChanged;
			StoreEvents.OnGoodBalanceChanged += onGoodBalanceChanged;
			
			StoreEvents.OnMarketPurchaseCancelled += onMarketPurchaseCancelled;
			
			// Misc
			StoreEvents.OnRestoreTransactionsStarted += onRestoreTransactionsStarted;
			StoreEvents.OnRestoreTransactionsFinished += onRestoreTransactionsFinished;
			StoreEvents.OnIabServiceStarted += onIabServiceStarted;
			StoreEvents.OnIabServiceStopped += onIabServiceStopped;
			
		}
		
		public void onMarketPurchase (PurchasableVirtualItem pvi, string purchaseToken, Dictionary<String,String> dictionary) {
			Debug.Log("onMarketPurchase");
		}

		public void onMarketRefund (PurchasableVirtualItem pvi) {
			Debug.Log("onMarketRefund");
		}
        public void onItemPurchased(PurchasableVirtualItem pvi, string unknown)
        {
			Debug.Log("onItemPurchased");
			Debug.Log(pvi.ID);
			Debug.Log(unknown);
			// Only currency packs are credited. Any other purchased item is only logged.
			if (pvi is VirtualCurrencyPack)
			{
				if (m_RestoringPurchases)
				{
					// The restore can report consumable currency pack purchases again,
					// so they are not re-awarded while a restore is running
					Debug.Log("Skipping purchase as it appears to be in the restore loop");
					return;
				}
				
				VirtualCurrencyPack pack = (pvi as VirtualCurrencyPack);
				// The pack's currency id picks the balance: gems go to premium cash and gold to
				// cash. Any other id credits nothing but is still logged to analytics.
				if (pack.CurrencyItemId == OBRIFENStore.GEMS_CURRENCY_ITEM_ID)
				{
					MonsterProfileManager.Instance.activeProfile.economy.AwardPremiumCash(pack.CurrencyAmount);
				}
				if (pack.CurrencyItemId == OBRIFENStore.GOLDS_CURRENCY_ITEM_ID)
				{
					MonsterProfileManager.Instance.activeProfile.economy.AwardCash(pack.CurrencyAmount);
				}
				
				 // Logs the currency id and the amount. For example, GOLD_PACK3 logs Type
				 // "currency_gold" and BuyWithPremium "56000".
				 var props = new Dictionary<string, string>();
				props["Type"] = pack.CurrencyItemId;
				props["BuyWithPremium"] = pack.CurrencyAmount.ToString();
				MainAnalytics.Log("PurchaseItem", props, false);
			}
        }

		public void onGoodEquipped (EquippableVG good) {
			Debug.Log("onGoodEquipped");
		}

		public void onGoodUnequipped (EquippableVG good) {
			Debug.Log("onGoodUnequipped");
		}

		public void onGoodUpgrade (VirtualGood good, UpgradeVG currentUpgrade) {
			Debug.Log("onGoodUpgrade");
		}
		
		public void onBillingSupported()
		{
			Debug.Log("onBillingSupported");
		}
		
		public void onBillingNotSupported()
		{
			
		}

		public void onMarketPurchaseStarted (PurchasableVirtualItem pvi) {
			Debug.Log("onMarketPurchaseStarted");
		}

		public void onItemPurchaseStarted (PurchasableVirtualItem pvi) {
			Debug.Log("onItemPurchaseStarted");
		}
		
		public void onMarketPurchaseCancelled (PurchasableVirtualItem pvi) {
			Debug.Log("onMarketPurchaseCancelled");
		}

		public void onUnexpectedErrorInStore (string message) {
			Debug.Log("onUnexpectedErrorInStore");
		}

		public void onCurrencyBalanceChanged (VirtualCurrency virtualCurrency, int balance, int amountAdded) {
			Debug.Log("onCurrencyBalanceChanged");
		}

		public void onGoodBalanceChanged (VirtualGood good, int balance, int amountAdded) {
			Debug.Log("onGoodBalanceChanged");
		}

		public void onRestoreTransactionsStarted () {
			Debug.Log("onRestoreTransactionsStarted");
			m_RestoringPurchases = true;
		}

		public void onRestoreTransactionsFinished (bool success) {
			Debug.Log("onRestoreTransactionsFinished");
			// Cleared whether or not the restore succeeded, so a failed restore does not block
			// crediting later purchases.
			m_RestoringPurchases = false;
		}

		public void onIabServiceStarted () {
		}

		public void onIabServiceStopped () {
		}
		
	}
}
