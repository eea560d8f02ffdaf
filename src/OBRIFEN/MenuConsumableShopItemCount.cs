/*
 * Shows how many of one consumable type the active player owns, re-reading the inventory every
 * frame, and plays a particle effect when told of a purchase. Links that are not set in the
 * inspector are found among the children on Start. Initialize takes the item type and icon from a
 * shop offer.
 */
using UnityEngine;

namespace OBRIFEN
{
	public class MenuConsumableShopItemCount : MonoBehaviour 
	{
		public UILabel m_CountLabel = null;
		public UISprite m_Image = null;
		public ParticleSystem m_BuyEffect = null;

		public PlayerInventory.Item.Type m_Type = PlayerInventory.Item.Type.RocketJump;
		/// <summary>
		/// Stays -1 until the first SetCount.
		/// </summary>
		int m_CachedCount = -1;

		void Start()
		{
			if(m_CountLabel == null)
			{
				m_CountLabel = GetComponentInChildren<UILabel>();
				SetCount(0);
			}
			if(m_Image == null)
			{
				m_Image = Utility.FindObject<UISprite>(this.transform,"ItemSprite");
			}
			if(m_BuyEffect == null)
			{
				m_BuyEffect = GetComponentInChildren<ParticleSystem>();
			}
		}

		public void Initialize(MenuConsumableShopPopup.Data d)
		{
			m_Image.spriteName = d.m_Sprite;
			m_Type = d.m_Type;
		}

		public void OnBuy()
		{
			if(m_BuyEffect)
			{
				m_BuyEffect.gameObject.SetActive(true);
				// Clearing existing particles before Play makes each new purchase restart the
				// effect from the beginning.
				m_BuyEffect.Clear(true);
				m_BuyEffect.Play();
			}
		}

		void SetCount(int c)
		{
			m_CachedCount = c;
			m_CountLabel.text = m_CachedCount.ToString();
		}
		// Update is called once per frame
		void Update () 
		{
			if(m_CountLabel)
			{
				// reflect current count to visual
				int c = Singleton<MonsterProfileManager>.Instance.activeProfile.playerInventory.GetItemCount(m_Type);
				SetCount(c);
			}
		}
	}
}
