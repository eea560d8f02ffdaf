// Stand-in for the Soomla store's events (Soomla.Store.StoreEvents): the market, purchase, balance,
// billing-service and restore notifications the store raises to the game's handlers.
using System;
using System.Collections.Generic;

namespace Soomla.Store
{
    /// <summary>
    /// Each internal raiser calls its event only when a handler is attached, so raising with none
    /// does nothing.
    /// </summary>
    public static class StoreEvents
    {
        // Market
        public static event Action<PurchasableVirtualItem, string, Dictionary<string, string>> OnMarketPurchase;
        /// <summary>
        /// Nothing here raises the refund, item-purchase-started, equip, unequip, upgrade,
        /// billing-not-supported or restore events, so their handlers never run, unlike the Soomla
        /// store, which raises them on the matching market, inventory and restore actions.
        /// </summary>
        public static event Action<PurchasableVirtualItem> OnMarketRefund;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseStarted;
        public static event Action<PurchasableVirtualItem> OnMarketPurchaseCancelled;

        // Virtual items
        public static event Action<PurchasableVirtualItem, string> OnItemPurchased;
        public static event Action<PurchasableVirtualItem> OnItemPurchaseStarted;
        public static event Action<EquippableVG> OnGoodEquipped;
        public static event Action<EquippableVG> OnGoodUnEquipped;
        public static event Action<VirtualGood, UpgradeVG> OnGoodUpgrade;

        // Balances
        public static event Action<VirtualCurrency, int, int> OnCurrencyBalanceChanged;
        public static event Action<VirtualGood, int, int> OnGoodBalanceChanged;

        // Billing service
        public static event Action OnBillingSupported;
        public static event Action OnBillingNotSupported;
        public static event Action OnIabServiceStarted;
        public static event Action OnIabServiceStopped;
        public static event Action<string> OnUnexpectedErrorInStore;

        // Restore
        public static event Action OnRestoreTransactionsStarted;
        public static event Action<bool> OnRestoreTransactionsFinished;

        internal static void MarketPurchaseStarted(PurchasableVirtualItem pvi)
        {
            if (OnMarketPurchaseStarted != null) OnMarketPurchaseStarted(pvi);
        }

        internal static void MarketPurchaseCancelled(PurchasableVirtualItem pvi)
        {
            if (OnMarketPurchaseCancelled != null) OnMarketPurchaseCancelled(pvi);
        }

        internal static void MarketPurchase(PurchasableVirtualItem pvi, string purchaseToken, Dictionary<string, string> extra)
        {
            if (OnMarketPurchase != null) OnMarketPurchase(pvi, purchaseToken, extra);
        }

        internal static void ItemPurchased(PurchasableVirtualItem pvi, string payload)
        {
            if (OnItemPurchased != null) OnItemPurchased(pvi, payload);
        }

        internal static void CurrencyBalanceChanged(VirtualCurrency currency, int balance, int amountAdded)
        {
            if (OnCurrencyBalanceChanged != null) OnCurrencyBalanceChanged(currency, balance, amountAdded);
        }

        internal static void GoodBalanceChanged(VirtualGood good, int balance, int amountAdded)
        {
            if (OnGoodBalanceChanged != null) OnGoodBalanceChanged(good, balance, amountAdded);
        }

        internal static void BillingSupported()
        {
            if (OnBillingSupported != null) OnBillingSupported();
        }

        internal static void IabServiceStarted()
        {
            if (OnIabServiceStarted != null) OnIabServiceStarted();
        }

        internal static void IabServiceStopped()
        {
            if (OnIabServiceStopped != null) OnIabServiceStopped();
        }

        internal static void UnexpectedErrorInStore(string message)
        {
            if (OnUnexpectedErrorInStore != null) OnUnexpectedErrorInStore(message);
        }
    }
}
