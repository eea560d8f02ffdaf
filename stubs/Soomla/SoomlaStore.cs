// Stand-in for the Soomla store's billing service and catalogue (Soomla.Store.SoomlaStore,
// StoreInfo, StoreInventory). The store is initialised from the game's IStoreAssets and keeps its
// items and the player's balances in memory. No market is reached: a market purchase answers unpaid
// (the purchase is cancelled and nothing is given), unless a test's own call, MarkNextPurchasePaid,
// has marked that item paid; then that one purchase succeeds, the purchase events carry the item and
// its reward is given once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Soomla.Store
{
    public static class SoomlaStore
    {
        static readonly HashSet<string> s_PaidItemIds = new HashSet<string>();

        internal static bool Initialized;
        internal static bool IabServiceRunning;

        public static void Initialize(IStoreAssets storeAssets)
        {
            StoreInfo.SetStoreAssets(storeAssets);
            Initialized = true;
            StoreEvents.BillingSupported();
        }

        public static void StartIabServiceInBg()
        {
            if (IabServiceRunning) return;
            IabServiceRunning = true;
            StoreEvents.IabServiceStarted();
        }

        public static void StopIabServiceInBg()
        {
            if (!IabServiceRunning) return;
            IabServiceRunning = false;
            StoreEvents.IabServiceStopped();
        }

        /// <summary>For tests only: the next market purchase of this item id is paid for.</summary>
        public static void MarkNextPurchasePaid(string itemId)
        {
            s_PaidItemIds.Add(itemId);
        }

        /// <summary>Takes the paid mark of an item, if a test set one.</summary>
        internal static bool TakePayment(string itemId)
        {
            return s_PaidItemIds.Remove(itemId);
        }
    }

    /// <summary>The catalogue: every item the store assets declare, by item id.</summary>
    public static class StoreInfo
    {
        static readonly Dictionary<string, VirtualItem> s_Items = new Dictionary<string, VirtualItem>();
        static readonly List<VirtualCategory> s_Categories = new List<VirtualCategory>();

        internal static void SetStoreAssets(IStoreAssets assets)
        {
            s_Items.Clear();
            s_Categories.Clear();
            foreach (VirtualCurrency c in assets.GetCurrencies() ?? new VirtualCurrency[0]) s_Items[c.ItemId] = c;
            foreach (VirtualCurrencyPack p in assets.GetCurrencyPacks() ?? new VirtualCurrencyPack[0]) s_Items[p.ItemId] = p;
            foreach (VirtualGood g in assets.GetGoods() ?? new VirtualGood[0]) s_Items[g.ItemId] = g;
            s_Categories.AddRange(assets.GetCategories() ?? new VirtualCategory[0]);
        }

        /// <summary>The item with this id, or null when the store declares none.</summary>
        public static VirtualItem GetItemByItemId(string itemId)
        {
            VirtualItem item;
            if (itemId != null && s_Items.TryGetValue(itemId, out item)) return item;
            return null;
        }
    }

    /// <summary>The player's balances of currencies and goods, and buying.</summary>
    public static class StoreInventory
    {
        static readonly Dictionary<string, int> s_Balances = new Dictionary<string, int>();

        public static void BuyItem(string itemId)
        {
            PurchasableVirtualItem pvi = StoreInfo.GetItemByItemId(itemId) as PurchasableVirtualItem;
            if (!SoomlaStore.Initialized || pvi == null)
            {
                string message = "No purchasable item with id " + itemId + " in the store";
                Debug.LogError("[Store] " + message);
                StoreEvents.UnexpectedErrorInStore(message);
                return;
            }
            if (!(pvi.PurchaseType is PurchaseWithMarket))
            {
                string message = "Item " + itemId + " is not sold in the market";
                Debug.LogError("[Store] " + message);
                StoreEvents.UnexpectedErrorInStore(message);
                return;
            }

            StoreEvents.MarketPurchaseStarted(pvi);
            if (!SoomlaStore.TakePayment(itemId))
            {
                // Nobody pays here: the market answers that the purchase was not completed.
                StoreEvents.MarketPurchaseCancelled(pvi);
                return;
            }

            string token = Guid.NewGuid().ToString("N");
            var extra = new Dictionary<string, string>();
            extra["orderId"] = token;
            extra["productId"] = ((PurchaseWithMarket)pvi.PurchaseType).MarketItem.ProductId;
            StoreEvents.MarketPurchase(pvi, token, extra);
            pvi.Give(1);
            StoreEvents.ItemPurchased(pvi, "");
        }

        internal static void GiveCurrency(string currencyItemId, int amount)
        {
            int balance = Add(currencyItemId, amount);
            VirtualCurrency currency = StoreInfo.GetItemByItemId(currencyItemId) as VirtualCurrency;
            if (currency != null)
                StoreEvents.CurrencyBalanceChanged(currency, balance, amount);
            else
                Debug.LogWarning("[Store] Currency " + currencyItemId + " is not declared in the store assets");
        }

        internal static void GiveGood(VirtualGood good, int amount)
        {
            int balance = Add(good.ItemId, amount);
            StoreEvents.GoodBalanceChanged(good, balance, amount);
        }

        static int Add(string itemId, int amount)
        {
            int balance;
            s_Balances.TryGetValue(itemId, out balance);
            balance += amount;
            s_Balances[itemId] = balance;
            return balance;
        }
    }
}
