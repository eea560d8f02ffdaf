/*
 * Unity component that sets up the in-app store and offers one purchase method per currency pack.
 * Start must run before any purchase. The currency is credited by the shared event handler when
 * the store reports the item as purchased.
 */
using UnityEngine;
using Soomla.Store;
using Soomla.Store.Example;

public class ExampleWindow : MonoBehaviour {
	
	public static SoomlaEventHandler handler;

	
	void Start() {
		// The handler subscribes to store events in its constructor, so it is created before
		// initialization to catch events raised from then on.
		handler = new SoomlaEventHandler();
		SoomlaStore.Initialize(new OBRIFENStore());
	}
	
	public void Buy1Gems()
	{
		StoreInventory.BuyItem(OBRIFENStore.GEMS_PACK1.ItemId);
	}
	public void Buy2Gems()
	{
		StoreInventory.BuyItem(OBRIFENStore.GEMS_PACK2.ItemId);
	}
	public void Buy3Gems()
	{
		StoreInventory.BuyItem(OBRIFENStore.GEMS_PACK3.ItemId);
	}
	public void Buy4Gems()
	{
		StoreInventory.BuyItem(OBRIFENStore.GEMS_PACK4.ItemId);
	}
	public void Buy5Gems()
	{
		StoreInventory.BuyItem(OBRIFENStore.GEMS_PACK5.ItemId);
	}
	public void Buy6Gems()
	{
		StoreInventory.BuyItem(OBRIFENStore.GEMS_PACK6.ItemId);
	}
	public void Buy1Golds()
	{
		StoreInventory.BuyItem(OBRIFENStore.GOLD_PACK1.ItemId);
	}
	public void Buy2Golds()
	{
		StoreInventory.BuyItem(OBRIFENStore.GOLD_PACK2.ItemId);
	}
	public void Buy3Golds()
	{
		StoreInventory.BuyItem(OBRIFENStore.GOLD_PACK3.ItemId);
	}
	public void Buy4Golds()
	{
		StoreInventory.BuyItem(OBRIFENStore.GOLD_PACK4.ItemId);
	}
	public void Buy5Golds()
	{
		StoreInventory.BuyItem(OBRIFENStore.GOLD_PACK5.ItemId);
	}
	public void Buy6Golds()
	{
		StoreInventory.BuyItem(OBRIFENStore.GOLD_PACK6.ItemId);
	}
}
