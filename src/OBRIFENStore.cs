using System;
using System.Collections.Generic;
using Soomla.Store;

/// <summary>
/// This class defines our game's economy, which includes virtual goods, virtual currency
/// and currency packs, and virtual categories of goods.
/// </summary>
public class OBRIFENStore : IStoreAssets {
	/** (virtual) Balance currency ITEM_ID **/
	public const String GEMS_CURRENCY_ITEM_ID = "currency_gems";
	/// <summary>
	/// Currency item ids. Each pack names one of these, and the purchase handler compares against
	/// them to choose which balance to credit.
	/// </summary>
	public const String GOLDS_CURRENCY_ITEM_ID = "currency_gold";
	/** Virtual Currency Pack PRODUCT_IDs **/
	public const String GEMS_PACK_PRODUCT_ID1 = "com.valtalia.obrifen.gem1";
	/// <summary>
	/// Store-side product ids, passed to PurchaseWithMarket. Each gem pack uses its own id.
	/// </summary>
	public const String GEMS_PACK_PRODUCT_ID2 = "com.valtalia.obrifen.gem2";
	public const String GEMS_PACK_PRODUCT_ID3 = "com.valtalia.obrifen.gem3";
	public const String GEMS_PACK_PRODUCT_ID4 = "com.valtalia.obrifen.gem4";
	public const String GEMS_PACK_PRODUCT_ID5 = "com.valtalia.obrifen.gem5";
	public const String GEMS_PACK_PRODUCT_ID6 = "com.valtalia.obrifen.gem6";
	/** Virtual Currency Pack PRODUCT_IDs **/
	public const String GOLD_PACK_PRODUCT_ID1 = "com.valtalia.obrifen.gold1";
	/// <summary>
	/// Gold product ids, one per gold pack and distinct from the gem ids.
	/// </summary>
	public const String GOLD_PACK_PRODUCT_ID2 = "com.valtalia.obrifen.gold2";
	public const String GOLD_PACK_PRODUCT_ID3 = "com.valtalia.obrifen.gold3";
	public const String GOLD_PACK_PRODUCT_ID4 = "com.valtalia.obrifen.gold4";
	public const String GOLD_PACK_PRODUCT_ID5 = "com.valtalia.obrifen.gold5";
	public const String GOLD_PACK_PRODUCT_ID6 = "com.valtalia.obrifen.gold6";

    /** Virtual Currency Packs **/
	public static VirtualCurrencyPack GEMS_PACK1 = new VirtualCurrencyPack(
		"Starter Pack", 														// name
		"Buying 30 gems", 									// description
		"gems_1", 																// item id
		30,																// number of currencies in the pack
		GEMS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GEMS_PACK_PRODUCT_ID1,2.69));	
	/** Virtual Currency Packs **/
	public static VirtualCurrencyPack GEMS_PACK2 = new VirtualCurrencyPack(
		"Precious Pack", 														// name
		"Buying 55 gem", 									// description
		"gems_2", 																// item id
		55,																// number of currencies in the pack
		GEMS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GEMS_PACK_PRODUCT_ID2, 4.49));
		
	/// <summary>
	/// The amount argument is what gets credited through CurrencyAmount. The price is the double
	/// passed to PurchaseWithMarket.
	/// </summary>
	public static VirtualCurrencyPack GEMS_PACK3 = new VirtualCurrencyPack(
		"Putting on the Glitz", 														// name
		"Buying 115 gem", 									// description
		"gems_3", 																// item id
		115,																// number of currencies in the pack
		GEMS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GEMS_PACK_PRODUCT_ID3, 8.99));
		
	public static VirtualCurrencyPack GEMS_PACK4 = new VirtualCurrencyPack(
		"Silk Purse", 														// name
		"Buying 250 gems", 									// description
		"gems_4", 																// item id
		250,																// number of currencies in the pack
		GEMS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GEMS_PACK_PRODUCT_ID4, 17.99));
		
	public static VirtualCurrencyPack GEMS_PACK5 = new VirtualCurrencyPack(
		"Mr Bling", 														// name
		"Buying 900 gem", 									// description
		"gems_5", 																// item id
		900,																// number of currencies in the pack
		GEMS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GEMS_PACK_PRODUCT_ID5, 44.99));
		
	public static VirtualCurrencyPack GEMS_PACK6 = new VirtualCurrencyPack(
		"Ostentatious", 														// name
		"Buying 3000 gem", 									// description
		"gems_6", 																// item id
		3000,																// number of currencies in the pack
		GEMS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GEMS_PACK_PRODUCT_ID6, 89.99));
		
		
		/// <summary>
		/// Gold packs are credited as cash and gem packs as premium cash. Gem pack 1 and gold pack
		/// 1 share the name "Starter Pack", so tell packs apart by item id ("gems_1" vs "gold_1"),
		/// never by name.
		/// </summary>
		public static VirtualCurrencyPack GOLD_PACK1 = new VirtualCurrencyPack(
		"Starter Pack", 														// name
		"Buying 15000 gold", 									// description
		"gold_1", 																// item id
		15000,																// number of currencies in the pack
		GOLDS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GOLD_PACK_PRODUCT_ID1, 2.69));	
	/** Virtual Currency Packs **/
	public static VirtualCurrencyPack GOLD_PACK2 = new VirtualCurrencyPack(
		"Bring it Home", 														// name
		"Buying 26000 gold", 									// description
		"gold_2", 																// item id
		26000,																// number of currencies in the pack
		GOLDS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GOLD_PACK_PRODUCT_ID2, 4.49));
		
	public static VirtualCurrencyPack GOLD_PACK3 = new VirtualCurrencyPack(
		"Fistful Gold", 														// name
		"Buying 56000 gold", 									// description
		"gold_3", 																// item id
		56000,																// number of currencies in the pack
		GOLDS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GOLD_PACK_PRODUCT_ID3, 8.99));
		
	/// <summary>
	/// Amounts rise with price. For example, 125000 gold here for 17.99, against 15000 for 2.69 in
	/// GOLD_PACK1.
	/// </summary>
	public static VirtualCurrencyPack GOLD_PACK4 = new VirtualCurrencyPack(
		"Solid Gold", 														// name
		"Buying 125000 gold", 									// description
		"gold_4", 																// item id
		125000,																// number of currencies in the pack
		GOLDS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GOLD_PACK_PRODUCT_ID4, 17.99));
		
	public static VirtualCurrencyPack GOLD_PACK5 = new VirtualCurrencyPack(
		"Monster Stack", 														// name
		"Buying 375000 gold", 									// description
		"gold_5", 																// item id
		375000,																// number of currencies in the pack
		GOLDS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GOLD_PACK_PRODUCT_ID5, 44.99));
		
	public static VirtualCurrencyPack GOLD_PACK6 = new VirtualCurrencyPack(
		"High Roller", 														// name
		"Buying 1000000 gold", 									// description
		"gold_6", 																// item id
		1000000,																// number of currencies in the pack
		GOLDS_CURRENCY_ITEM_ID, 													// the currency associated with this pack
		new PurchaseWithMarket(GOLD_PACK_PRODUCT_ID6, 89.99));
		
	/** Virtual Categories **/
	// The Soomla store organizes your goods in "categories", or shelves
	// This is simply for store organization, so you can define whatever shelves you like
	// (or none at all)
	public static VirtualCategory GENERAL_CATEGORY = new VirtualCategory(
			"General", new List<string>(){}
	);
		
	/** Virtual Currencies **/
	
	public static VirtualCurrency GEMS_CURRENCY = new VirtualCurrency(
		"Gems",																	// name
		"shiny gems for obrifen",										// description
		"currency_gems"															// item id
	);

	public static VirtualCurrency GOLDS_CURRENCY = new VirtualCurrency(
		"Gold",																	// name
		"gold coins",											// description
		GOLDS_CURRENCY_ITEM_ID													// item id
	);

   public int GetVersion()
   {
      return 0;
   }
	 
    /** Virtual Currencies **/
    public VirtualCurrency[] GetCurrencies() {
         return new VirtualCurrency[]{GEMS_CURRENCY, GOLDS_CURRENCY};
    }


    /** Virtual Categories **/
    public VirtualCategory[] GetCategories() {
        // The single category holds an empty item list, so it groups no goods.
        return new VirtualCategory[]{
            GENERAL_CATEGORY
        };
    }

    /** Virtual Goods **/
    public VirtualGood[] GetGoods() {
        // No virtual goods are defined, so only currency packs are sold.
        return new VirtualGood[]{
        };
    }

    /** Virtual Currency Packs **/
    public VirtualCurrencyPack[] GetCurrencyPacks() {
        // A pack missing from this array is not part of the assets given to
        // SoomlaStore.Initialize. The gem packs come first, then the gold packs.
        return new VirtualCurrencyPack[]{
			GEMS_PACK1, GEMS_PACK2, GEMS_PACK3, GEMS_PACK4, GEMS_PACK5, GEMS_PACK6, 
			GOLD_PACK1, GOLD_PACK2, GOLD_PACK3, GOLD_PACK4, GOLD_PACK5, GOLD_PACK6
        };
    }
}
