/*
 * Fills a store item's name, description, amount and price labels from the Soomla store catalogue
 * each time the object is enabled, and buys that item on request.
 */
using UnityEngine;
using System.Text.RegularExpressions;

using Soomla.Store;


public class IAPStatusUpdater : MonoBehaviour
{
	public string	id;

	public UILabel	name;
	public UILabel	description;
	public UILabel	amount;

	public UILabel	price;
	public bool		debug = false;

	private	VirtualItem vi;

	private int		step = 0;

	void OnEnable()
	{
		Debug.Log("vi Enable");
		// Looks the item up by id; if it is not found, the labels keep their current text.
		vi = StoreInfo.GetItemByItemId (id);

		Debug.Log("vi Request");

		if(vi != null) {
			Debug.Log("vi Not Null");

			var json = vi.toJSONObject();
			Debug.Log("[JSONMARKET]" + json.print(true));

			var payInfo = json["purchasableItem"];
			var marketInfo = payInfo["marketItem"];

			if (name != null)
				name.text	= vi.toJSONObject()["name"].str;
			if(description != null)
				description.text = vi.toJSONObject()["description"].str;

			if(amount != null)
				amount.text = vi.toJSONObject()["currency_amount"].ToString();
			
			if (price != null)
				price.text  = Regex.Unescape(marketInfo["marketPrice"].str) + marketInfo["marketCurrencyCode"].str;
		}
	}

	public void Buy()
	{
		if (!string.IsNullOrEmpty(id)) {
			StoreInventory.BuyItem(id);
		} else {
			Debug.LogError("Invalid store item id!");
		}
	}

}
