using System.Collections;
using UnityEngine;

namespace OBRIFEN
{
	#region Class
	/// <summary>
	/// Popup with two modes sharing one pair of buttons: the initial offer (accept / miss out) and
	/// the reconsider prompt (close offer / back to offer). Activate swaps the button handlers
	/// between the modes.
	/// </summary>
	public class SalesAndPromotionsPopup : Singleton<SalesAndPromotionsPopup>
	{
		#region Members
		#region Public
		public Transform 					m_DisplayGroup;						//!< Display grouph

		public UILabel 						m_YesButton;						//!< yes button
		public UILabel 						m_NoButton;							//!< no button

		public UIEventTrigger 				m_YesButtonEventTrigger;			//!< Yes event trigger		
		public UIEventTrigger 				m_NoButtonEventTrigger;				//!< No event trigger		

		public UILabel						m_Title;							//!< titile
		public UILabel 						m_Message;							//!< body label

		[Tooltip("Is showing initial offer screen")]
		public bool							m_ShowingOfferInitial = false;		//!< Is showing initial offer screen

		[Tooltip("Offer title")]
		public string						m_LocalizeOfferTitle = "Menus/loc_men_specialoffer_title";		//!< Offer title
		[Tooltip("Body of the message base")]
		public string						m_LocalizeOfferMessage = "Menus/loc_men_specialoffer_msg";		//!< Body of the message base
		[Tooltip("Accept button localization")]
		public string						m_LocalizeOfferAccept = "Menus/loc_men_specialoffer_accept";	//!< Accept button localization
		[Tooltip("Miss out on offer button localization")]
		public string						m_LocalizeOfferMissOut = "Menus/loc_men_specialoffer_missout";	//!< Miss out on offer button localization
		[Tooltip("Reconsider offer message localization")]
		public string						m_LocalizeOfferReconsider = "Menus/loc_men_specialoffer_reconsider_msg";	//!< Reconsider offer message localization
		[Tooltip("Close offer button localization")]
		public string						m_LocalizeOfferReconsiderCloseOffer = "Menus/loc_men_specialoffer_reconsider_closeoffer"; //!< Close offer button localization
		[Tooltip("Back to offer button localization")]
		public string						m_LocalizeOfferReconsiderBackToOffer = "Menus/loc_men_specialoffer_reconsider_backtoofeer"; //!< Back to offer button localization

		#endregion

		#region Private

		private bool 						m_Validated;						//!< Is validated

		private MenuStateBaseScript  		m_CloseScreen;						//!< Screnn where the error screen came from and should go back to

		private OpenClose					m_OpenClose;						//!< Class that opens/ closes

		#endregion
		#endregion
		#region Functions
		#region Public
		/// <summary>
		/// Validates vars
		/// </summary>
		public void Validate()
		{
			// Validate is called from both Start and Activate, so the lookups run only once;
			// Activate can run before Start.
			if(m_Validated)
			{
				return;
			}

			// Find A ton of children
			m_DisplayGroup = Utility.FindChild(transform, "ObjectsGroup");
			// The label and the event trigger for each button are looked up under the same child
			// name, so both components must sit on that one object.
			m_YesButton = Utility.FindObject<UILabel>(transform, "BtnAccept(Clone)");
			m_NoButton = Utility.FindObject<UILabel>(transform, "BtnCancel(Clone)");
			m_Title = Utility.FindObject<UILabel>(transform, "ScreenTitle");
			m_Message = Utility.FindObject<UILabel>(transform, "GenericText");
			m_OpenClose = GetComponent<OpenClose>();

			// Verify all variables are populated
			if (m_DisplayGroup == null)
				MonsterUtility.CheckMenuObject<MonoBehaviour>(null, "m_DisplayGroup");
			MonsterUtility.CheckMenuObject<UILabel>(m_YesButton, "m_YesButton");
			MonsterUtility.CheckMenuObject<UILabel>(m_NoButton, "m_NoButton");
			MonsterUtility.CheckMenuObject<UILabel>(m_Title, "m_Title");
			MonsterUtility.CheckMenuObject<UILabel>(m_Message, "m_Message");
			MonsterUtility.CheckMenuObject<OpenClose>(m_OpenClose, "m_OpenClose");

			// These triggers are looked up only after the label checks; the handler swaps in
			// Activate need both triggers to be found.
			m_YesButtonEventTrigger = Utility.FindObject<UIEventTrigger>(transform, "BtnAccept(Clone)");
			m_NoButtonEventTrigger = Utility.FindObject<UIEventTrigger>(transform, "BtnCancel(Clone)");

			MonsterUtility.CheckMenuObject<UIEventTrigger>(m_YesButtonEventTrigger, "m_YesButtonEventTrigger");
			MonsterUtility.CheckMenuObject<UIEventTrigger>(m_NoButtonEventTrigger, "m_NoButtonEventTrigger");

			m_Validated = true;
		}
		
		/// <summary>
		/// Start
		/// </summary>
		private void Start()
		{
			Validate();
		}

		/// <summary>
		/// Activate the offer popup, or the reconsider popup when the user tries to leave
		/// </summary>
		public void Activate(bool usertriestoleave = false, MenuStateBaseScript screen = null)
		{
			Debug.Log("Activate: usertriestoleave: " + usertriestoleave);

			Validate();

			// The screen stays stored until the next Activate and is passed on by
			// OnFinalCloseOffer. The reconsider path from _OnMissOut passes null, which clears it.
			m_CloseScreen = screen;

			m_DisplayGroup.gameObject.SetActive(true);

			// m_ShowingOfferInitial is left unchanged here, so it stays true when the reconsider
			// prompt follows the initial offer.
			if(usertriestoleave)
			{
				m_YesButton.text = MonsterUtility.Localize(m_LocalizeOfferReconsiderCloseOffer);
				m_NoButton.text = MonsterUtility.Localize(m_LocalizeOfferReconsiderBackToOffer);
				m_Message.text = MonsterUtility.Localize(m_LocalizeOfferReconsider);

				m_OpenClose.Open();

				// Remove existing offer delegate
				MonsterUtility.RemoveDelegate(m_YesButtonEventTrigger.onPress, "OnAcceptOfferButton");
				MonsterUtility.RemoveDelegate(m_NoButtonEventTrigger.onPress, "OnMissOutButton");

				// Add delegate for miss out
				MonsterUtility.RemoveAllAddDelegateOnce(m_YesButtonEventTrigger.onPress, this, "OnFinalCloseOffer");
				MonsterUtility.RemoveAllAddDelegateOnce(m_NoButtonEventTrigger.onPress, this, "OnBackToOffer");
			}
			else
			{
				m_ShowingOfferInitial = true;

				m_YesButton.text = MonsterUtility.Localize(m_LocalizeOfferAccept);
				m_NoButton.text = MonsterUtility.Localize(m_LocalizeOfferMissOut);


				// This assumes the manager has an active offer; it is dereferenced without a null
				// check.
				SalesAndPromotionsOffer ActiveOffer = Singleton<SalesAndPromotionsManager>.Instance.m_ActiveOffer;

				// The offer body comes from the offer itself, while the reconsider text comes from
				// a localization key. The title is never set in either mode.
				m_Message.text = ActiveOffer.m_LocalizedMsg;

				// Remove miss out delegates
				MonsterUtility.RemoveDelegate(m_YesButtonEventTrigger.onPress, "OnFinalCloseOffer");
				MonsterUtility.RemoveDelegate(m_NoButtonEventTrigger.onPress, "OnBackToOffer");

				// Add initial offer eltes
				MonsterUtility.RemoveAllAddDelegateOnce(m_YesButtonEventTrigger.onPress, this, "OnAcceptOfferButton");
				MonsterUtility.RemoveAllAddDelegateOnce(m_NoButtonEventTrigger.onPress, this, "OnMissOutButton");


				m_OpenClose.Open();
			}
			

		}

		/// <summary>
		/// On offer button
		/// </summary>
		public void OnAcceptOfferButton()
		{
			Debug.Log("OnAcceptOfferButton");

			SalesAndPromotionsOffer ActiveOffer = Singleton<SalesAndPromotionsManager>.Instance.m_ActiveOffer;

			// Only the Bike and Costume types change menu state. Any other type just closes the
			// popup.
			switch (ActiveOffer.m_Type)
			{
			case SalesAndPromotionsOffer.eType.Bike:
			{
				MenuBikeDealerStart bds = Singleton<MenuMainScript>.Instance.menuScript[MenuMainScript.MenuState.BikeDealerStart] as MenuBikeDealerStart;
				bds.QueueSelectBike(ActiveOffer.m_Item);
				Singleton<MenuMainScript>.Instance.SwitchState(MenuMainScript.MenuState.BikeDealerStart);
			}
				break;
			case SalesAndPromotionsOffer.eType.Costume:
			{
				MenuMonsterCustomizingStateScript ms = Singleton<MenuMainScript>.Instance.menuScript[MenuMainScript.MenuState.MonsterCustomizing] as MenuMonsterCustomizingStateScript;
				ms.QueueSelectCostume(ActiveOffer.m_Item);
				Singleton<MenuMainScript>.Instance.SwitchState(MenuMainScript.MenuState.MonsterCustomizing);
			}
				break;
			default:
				break;
			}
			
			// The flag is cleared before closing, so a later reconsider prompt is treated as not
			// coming from the initial offer.
			m_ShowingOfferInitial = false;
			m_OpenClose.Close();
		}

		/// <summary>
		/// Shows the reconsider popup
		/// </summary>
		public void _OnMissOut()
		{
			Debug.Log("_OnMissOut");
			Activate(true, null);
		}

		/// <summary>
		/// There is a flicker when user presses the miss out offer button that pops this up early, hide for a bit
		/// </summary>
		/// <returns></returns>
		public IEnumerator PopupIfSureToClose()
		{

			Debug.Log("PopupIfSureToClose");

			// The group is hidden for half a second before the reconsider prompt reopens it,
			// covering the close of the initial screen.
			m_DisplayGroup.gameObject.SetActive(false);
			yield return new WaitForSeconds(.5f);

			_OnMissOut();
		}

		/// <summary>
		/// On miss out button
		/// </summary>
		public void OnMissOutButton()
		{
			Debug.Log("OnMissOutButton");

			if(m_ShowingOfferInitial)
			{
				// The coroutine is started by name, so renaming PopupIfSureToClose breaks this
				// call silently.
				StartCoroutine("PopupIfSureToClose");
			}
			else
			{
				_OnMissOut();
			}
		}

		/// <summary>
		/// On back to offer button
		/// </summary>
		public void OnBackToOffer()
		{
			Debug.Log("OnBackToOffer");

			// "Back to offer" accepts straight away when the initial offer was shown. Otherwise it
			// only closes the popup.
			if(m_ShowingOfferInitial)
			{
				OnAcceptOfferButton();
			}

			m_OpenClose.Close();
		}

		/// <summary>
		/// On final close offer button, the user backs out of the offer
		/// </summary>
		public void OnFinalCloseOffer()
		{
			Debug.Log("OnFinalCloseOffer");

			m_OpenClose.Close();

			m_ShowingOfferInitial = false;

			// The screen passed here may be null when the reconsider prompt was opened through
			// _OnMissOut.
			Singleton<SalesAndPromotionsManager>.Instance.UserBackedOutOfOffer(m_CloseScreen);
		}
		#endregion
		#region Private
		/// <summary>
		/// Update
		/// </summary>
		private void Update()
		{
			
		}
		#endregion
		#endregion
	}
	#endregion
}
