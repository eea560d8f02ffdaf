/*
 * A purchase button for one consumable offer. Validate, run from the editor, finds its event
 * trigger, count and price labels on this object, plus the description label and type sprite under
 * its parent. Initialize copies an offer into those labels and keeps the offer for the popup's
 * click handler.
 */
using UnityEngine;

namespace OBRIFEN
{
	public class MenuConsumableShopPurchaseButton : MonoBehaviour 
	{
		/// <summary>
		/// The popup reads this offer's price and count when the button is pressed.
		/// </summary>
		public MenuConsumableShopPopup.Data m_Data = null;

		public UIEventTrigger m_EventTrigger = null;
		public PlayerInventory.Item.Type m_Type;
		public UILabel m_PriceCountLabel = null;
		public UILabel m_BuyCountLabel = null;
		public UILabel m_DescriptionLabel = null;
		public UISprite m_Sprite = null;

		[ContextMenu("Validate")]
		public bool Validate()
		{
			bool result = true;
			
			m_EventTrigger = GetComponent<UIEventTrigger>();
			if(m_EventTrigger == null)
			{
				Utility.EditorMessage(this.gameObject,"UIEventTrigger missing","Add UIEventTrigger",true);
				result = false;
			}
			m_BuyCountLabel = Utility.FindObject<UILabel>(this.transform,"CountLabel");
			if(m_BuyCountLabel == null)
			{
				Utility.EditorMessage(this.gameObject,"CountLabel missing","Add CountLabel",true);
				result = false;
			}
			m_PriceCountLabel = Utility.FindObject<UILabel>(this.transform,"PriceLabel");
			if(m_PriceCountLabel == null)
			{
				Utility.EditorMessage(this.gameObject,"PriceLabel missing","Add PriceLabel",true);
				result = false;
			}
			// The description and type sprite are searched under the parent, so they may sit
			// beside the button rather than inside it.
			m_DescriptionLabel = Utility.FindObject<UILabel>(this.transform.parent,"DescriptionLabel");
			if(m_DescriptionLabel == null)
			{
				Utility.EditorMessage(this.gameObject,"DescriptionLabel missing","Add DescriptionLabel",true);
				result = false;
			}
			m_Sprite = Utility.FindObject<UISprite>(this.transform.parent,"TypeSprite");
			if(m_Sprite == null)
			{
				Utility.EditorMessage(this.gameObject,"TypeSprite missing","TypeSprite m_Sprite",true);
				result = false;
			}

			if(result == true)
			{
				Debug.Log("MenuConsumableShopPurchaseButton seems ok!");
			}
			return result;
		}

		/// <summary>
		/// Uses the links that Validate found. For example, price 3 and count 5 display as "3" and
		/// "x5", and the description is localised from the offer's key.
		/// </summary>
		public void Initialize(MenuConsumableShopPopup.Data d)
		{
			m_Data = d;
			m_Type = d.m_Type;
			m_Sprite.spriteName = d.m_Sprite;
			m_DescriptionLabel.text = MonsterUtility.Localize(d.m_Localization);
			m_PriceCountLabel.text = d.m_Price.ToString();
			m_BuyCountLabel.text = "x" + d.m_Count.ToString();
		}

		void Start () 
		{

		}
		
		// Update is called once per frame
		void Update () 
		{

		}
	}
}
