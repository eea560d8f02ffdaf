// Stand-in for the Soomla store's item model (Soomla.Store): the virtual items, currencies, currency
// packs, goods and categories a game declares in its IStoreAssets, and the market purchase type that
// carries a product id and its declared price. Items describe themselves as JSON (toJSONObject).
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json.Linq;

namespace Soomla.Store
{
    /// <summary>The game's economy, handed to SoomlaStore.Initialize.</summary>
    public interface IStoreAssets
    {
        int GetVersion();
        VirtualCurrency[] GetCurrencies();
        VirtualGood[] GetGoods();
        VirtualCurrencyPack[] GetCurrencyPacks();
        VirtualCategory[] GetCategories();
    }

    public abstract class VirtualItem
    {
        public string Name;
        public string Description;
        public string ItemId;

        protected VirtualItem(string name, string description, string itemId)
        {
            Name = name;
            Description = description;
            ItemId = itemId;
        }

        public string ID { get { return ItemId; } }

        public JSONObject toJSONObject()
        {
            var json = new JObject();
            json["itemId"] = ItemId;
            json["name"] = Name;
            json["description"] = Description;
            AddJSON(json);
            return new JSONObject(json);
        }

        protected virtual void AddJSON(JObject json)
        {
        }
    }

    /// <summary>How an item is paid for.</summary>
    public abstract class PurchaseType
    {
        internal abstract JObject ToJSON();
    }

    /// <summary>Paid with real money through the market (the billing service).</summary>
    public class PurchaseWithMarket : PurchaseType
    {
        public MarketItem MarketItem;

        public PurchaseWithMarket(string productId, double price)
        {
            MarketItem = new MarketItem(productId, price);
        }

        internal override JObject ToJSON()
        {
            var json = new JObject();
            json["purchaseType"] = "market";
            json["marketItem"] = MarketItem.ToJSON();
            return json;
        }
    }

    /// <summary>A product in the market: its id and the price the game declares for it.</summary>
    public class MarketItem
    {
        public string ProductId;
        public double Price;

        public MarketItem(string productId, double price)
        {
            ProductId = productId;
            Price = price;
        }

        internal JObject ToJSON()
        {
            var json = new JObject();
            json["productId"] = ProductId;
            json["price"] = Price;
            // No market is reached, so the shown price is the declared one, with no currency code.
            json["marketPrice"] = Price.ToString("0.00", CultureInfo.InvariantCulture);
            json["marketCurrencyCode"] = "";
            return json;
        }
    }

    public abstract class PurchasableVirtualItem : VirtualItem
    {
        public PurchaseType PurchaseType;

        protected PurchasableVirtualItem(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId)
        {
            PurchaseType = purchaseType;
        }

        protected override void AddJSON(JObject json)
        {
            json["purchasableItem"] = PurchaseType != null ? PurchaseType.ToJSON() : null;
        }

        /// <summary>Hands the bought item to the player (the inventory's balances).</summary>
        internal abstract void Give(int amount);
    }

    public class VirtualCurrency : VirtualItem
    {
        public VirtualCurrency(string name, string description, string itemId)
            : base(name, description, itemId)
        {
        }
    }

    /// <summary>A pack that adds CurrencyAmount of the currency CurrencyItemId when bought.</summary>
    public class VirtualCurrencyPack : PurchasableVirtualItem
    {
        public int CurrencyAmount;
        public string CurrencyItemId;

        public VirtualCurrencyPack(string name, string description, string itemId, int currencyAmount,
            string currencyItemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
            CurrencyAmount = currencyAmount;
            CurrencyItemId = currencyItemId;
        }

        protected override void AddJSON(JObject json)
        {
            base.AddJSON(json);
            json["currency_amount"] = CurrencyAmount;
            json["currency_itemId"] = CurrencyItemId;
        }

        internal override void Give(int amount)
        {
            StoreInventory.GiveCurrency(CurrencyItemId, CurrencyAmount * amount);
        }
    }

    /// <summary>A good kept in the inventory by count.</summary>
    public abstract class VirtualGood : PurchasableVirtualItem
    {
        protected VirtualGood(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }

        internal override void Give(int amount)
        {
            StoreInventory.GiveGood(this, amount);
        }
    }

    /// <summary>A good the player can equip.</summary>
    public abstract class EquippableVG : VirtualGood
    {
        protected EquippableVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    /// <summary>One upgrade level of a good.</summary>
    public abstract class UpgradeVG : VirtualGood
    {
        protected UpgradeVG(string name, string description, string itemId, PurchaseType purchaseType)
            : base(name, description, itemId, purchaseType)
        {
        }
    }

    /// <summary>A shelf of goods, by their item ids.</summary>
    public class VirtualCategory
    {
        public string Name;
        public List<string> GoodItemIds;

        public VirtualCategory(string name, List<string> goodItemIds)
        {
            Name = name;
            GoodItemIds = goodItemIds ?? new List<string>();
        }
    }
}
