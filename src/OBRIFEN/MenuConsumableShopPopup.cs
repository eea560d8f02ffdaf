/*
 * A popup shop for consumable items, where each configured offer is shown by a purchase button and
 * a count display matched by index. A button press checks whether the player can afford the offer.
 * If so, the offer is queued and the main menu shows a confirmation; otherwise a not-enough-money
 * message appears. PurchaseConfirmed charges the price, adds the items, plays the buy effect and
 * saves the profile, while PurchaseCanceled drops the queued offer. Validate, run from the editor
 * context menu, gathers the child buttons and displays and wires their clicks.
 */
using UnityEngine;
using System.Collections.Generic;

namespace OBRIFEN
{
	public class MenuConsumableShopPopup : MonoBehaviour 
	{
		/// <summary>
		/// One offer: m_Count items of m_Type for m_Price, with an icon sprite name and a
		/// localisation key for the description.
		/// </summary>
		[System.Serializable]
		public class Data
		{
			public PlayerInventory.Item.Type m_Type;
			public int m_Price = 1;
			public int m_Count = 1;
			public string m_Localization = string.Empty;
			public string m_Sprite = string.Empty;
		}
		// Popup displays items that can be bought
		public List<Data> m_DataList = new List<Data>();
		public GameObject m_ExitButton = null;
		
		public List<MenuConsumableShopPurchaseButton> m_ButtonList = new List<MenuConsumableShopPurchaseButton>();
		public List<MenuConsumableShopItemCount> m_DisplayCountList = new List<MenuConsumableShopItemCount>();

		public class ConsumablePurchase
		{
			public PlayerInventory.Item.Type m_Type;
			public int m_Price;
			public int m_Count;
			public ConsumablePurchase(PlayerInventory.Item.Type t, int price, int count){
				m_Type = t;
				m_Price = price;
				m_Count = count;
			}
		}

		/// <summary>
		/// Holds the pressed offer between OnButtonPressed and the confirm or cancel callback; it
		/// is null when nothing is pending.
		/// </summary>
		ConsumablePurchase m_QueuedPurchase = null;
		
		/// <summary>
		/// Returns false without wiring anything further if no count displays or no purchase
		/// buttons are found under this object.
		/// </summary>
		[ContextMenu("Validate")]
		public bool Validate()
		{
			bool result = true;

			if(m_ExitButton == null)
			{
				Utility.EditorMessage(this.gameObject,"Exit button!","Link exit button!",true);
			}else
			{
				MonsterUtility.MenuLinkButtonOnClick(m_ExitButton, this, "OnExitButtonPressed");
			}
			MenuConsumableShopItemCount[] itemCounts = this.transform.GetComponentsInChildren<MenuConsumableShopItemCount>(true);
			if(itemCounts.Length == 0)
			{
				Utility.EditorMessage(this.gameObject,"MenuConsumableShopItemCount not found!","MenuConsumableShopItemCount scripts missing!",true);
				result = false;
				return false;
			}
			m_DisplayCountList.Clear();
			m_DisplayCountList.AddRange(itemCounts);

			m_ButtonList.Clear();
			MenuConsumableShopPurchaseButton[] buttons = this.transform.GetComponentsInChildren<MenuConsumableShopPurchaseButton>(true);
			if(buttons.Length == 0)
			{
				Utility.EditorMessage(this.gameObject,"Buttons not found!","MenuConsumableShopPurchaseButton scripts missing!",true);
				result = false;
				return false;
			}
			m_ButtonList.AddRange(buttons);
			for (int i = 0; i < m_ButtonList.Count; i++) 
			{
				// Each button's click is rebound to OnButtonPressed with that button as the
				// argument, so the handler knows which offer was chosen.
				EventDelegate ed = MonsterUtility.RemoveAllAddDelegateOnce(m_ButtonList[i].m_EventTrigger.onClick,this,"OnButtonPressed");
				ed.parameters[0] = new EventDelegate.Parameter(m_ButtonList[i],"button");
			}

			InitializeData();


			return result;
		}

		/// <summary>
		/// Pairs entry i of m_DataList with display i and button i, so both lists need at least as
		/// many entries as there are offers.
		/// </summary>
		public void InitializeData()
		{
			for (int i = 0; i < m_DataList.Count; i++) 
			{
				Data d = m_DataList[i];
				m_DisplayCountList[i].Initialize(d);
				m_ButtonList[i].Initialize(d);
			}
		}

		public void Activate(bool afterraceactivate)
		{
			this.gameObject.SetActive(true);
		}

		public void OnExitButtonPressed()
		{
			this.gameObject.SetActive(false);
		}

		/// <summary>
		/// For an offer with price 3 and count 5, canPurchase(3, false) is checked, and a queued
		/// purchase of 5 items at 3 is kept until confirmation.
		/// </summary>
		public void OnButtonPressed(MenuConsumableShopPurchaseButton button)
		{
			bool isCash = true;
			int price = button.m_Data.m_Price;
			int count = button.m_Data.m_Count;
			// !isCash is false here, the same flag PurchaseConfirmed later passes to Purchase.
			if(Singleton<MonsterProfileManager>.Instance.activeProfile.economy.canPurchase(price,!isCash) == true)
			{
				m_QueuedPurchase = new ConsumablePurchase(button.m_Type, price ,count);
				Singleton<MenuMainScript>.Instance.DisplayPurchaseConfirmation(this, price, !isCash, "Consumable");
			}else
			{
				Singleton<MenuMainScript>.Instance.DisplayNotEnoughCashMessage(price,!isCash);
			}
		}

		public void PurchaseCanceled()
		{
			m_QueuedPurchase = null;
		}

		/// <summary>
		/// If Purchase fails, nothing is added and the queued offer is kept.
		/// </summary>
		public void PurchaseConfirmed()
		{
			if(m_QueuedPurchase == null)
			{
				Debug.LogError("Queued purchase got lost!");
				return;
			}
			// Remove price

			if(Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Purchase(m_QueuedPurchase.m_Price, false) == true)
			{
				// Add to inventory
				Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.AddItem(m_QueuedPurchase.m_Type,m_QueuedPurchase.m_Count);
				
				// Every display showing the bought type plays its effect, not just the first one.
				for (int i = 0; i < m_DisplayCountList.Count; i++) 
				{
					if(m_DisplayCountList[i].m_Type == m_QueuedPurchase.m_Type)
					{
						m_DisplayCountList[i].OnBuy();
					}
				}

				m_QueuedPurchase = null;
				Singleton<MonsterProfileManager>.Instance.SaveProfile();
			}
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
