/*
 * Confirmation dialog for purchases. Activate stores the requesting behaviour, a topic, a price
 * and the gem or coin icon. The accept and cancel buttons call Deactivate. Deactivate plays a
 * topic-specific sound unless SFX is muted, then calls PurchaseConfirmed or PurchaseCanceled on
 * the sender by name through an NGUI EventDelegate. Start validates the links and wires the
 * buttons. It then registers the dialog with MenuMainScript if none is registered yet and hides
 * it.
 */
using UnityEngine;

public class MonsterMenuPurchaseConfirmationMessage : MonoBehaviour {
	
	public UIEventTrigger acceptButton;
	public UIEventTrigger cancelButton;
	
	public GameObject premiumIcon;
	public GameObject normalIcon;
	
	public UILabel priceLabel;
	/// <summary>
	/// Set by Activate. Without it, Deactivate only logs an error and delivers no result.
	/// </summary>
	private MonoBehaviour sender;
	
	public AudioClip defaultPurchaseSound;
	public AudioClip bikePurchaseConfirmationSound;
	public AudioClip upgradePurchaseSound;
	public AudioClip customizationPurchaseSound;
	public AudioClip mechanicPurchaseSound;
	public AudioClip fuelPurchaseSound;
	public AudioClip cancelSound;
	
	/// <summary>
	/// These method names are looked up on the sender, so a sender needs methods with these exact
	/// names to receive the result.
	/// </summary>
	private string cancelFunctionName = "PurchaseCanceled";
	private string confirmFunctionName = "PurchaseConfirmed";

	string topic = string.Empty;

	[ContextMenu("Validate")]
	public bool Validate() {
		bool good = true;
		if(acceptButton == null){
			Utility.EditorMessage(gameObject,"Accept missing", "Link accept button!");
			good = false;
		} else {
			// Besides checking links, Validate binds the button clicks to OnAcceptButton and
			// OnCancelButton, so running it from the context menu also rewires the buttons.
			MonsterUtility.RemoveAllAddDelegateOnce(acceptButton.onClick,this,"OnAcceptButton");
		}
		if(cancelButton == null){
			Utility.EditorMessage(gameObject,"Cancel missing" ,"Link Cancel button!" );
			good = false;
		} else {
			MonsterUtility.RemoveAllAddDelegateOnce(cancelButton.onClick,this,"OnCancelButton");
		}
		if(premiumIcon == null) {
			Utility.EditorMessage(gameObject,"premiumIcon missing", "Link premiumIcon!");
			good = false;
		}
		if(normalIcon == null) {
			Utility.EditorMessage(gameObject, "normalIcon missing" , "Link normalIcon!");
			good = false;
		}
		if(priceLabel == null){
			Utility.EditorMessage(gameObject, "priceLabel missing" , "Link priceLabel!");
			good = false;
		}
		
		if(good) {
			Debug.Log("Looks Ok!");
		}
		return good;
	}
	
	public void Activate( MonoBehaviour s, int price , bool premium, string topic ) {
		this.topic = topic;
		
		gameObject.SetActive( true );
		sender = s;
		
		if( premium ) {
			premiumIcon.SetActive( true );
			normalIcon.SetActive( false );
		} else {
			premiumIcon.SetActive( false );
			normalIcon.SetActive( true );
		}
		
		// A price of zero or less is shown as FREE.
		if(price > 0) {
			priceLabel.text = price.ToString();
		} else {
			priceLabel.text = "FREE";
		}
	}
	
	public void Deactivate( bool confirmed ) {
		if( sender != null ) {
			if( confirmed ) {
				
				AudioClip soundToPlay = null;
				// An unknown or empty topic uses the default sound.
				switch(topic) {
					case "Bike":
					soundToPlay = bikePurchaseConfirmationSound;
					break;
					
					case "Customization":
					soundToPlay = customizationPurchaseSound;
					break;
					
					case "Upgrade":
					soundToPlay = upgradePurchaseSound;
					break;
					
					case "Mechanic":
					soundToPlay = mechanicPurchaseSound;
					break;
					
					case "Fuel":
					soundToPlay = fuelPurchaseSound;
					break;
					
					default:
					soundToPlay = defaultPurchaseSound;
					break;
				}
				
				// If the topic's clip is unset, defaultPurchaseSound plays instead. Nothing plays
				// while SFX is muted.
				if(soundToPlay && Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.muteSFX == false) {
					NGUITools.PlaySound(soundToPlay);
				} else if( defaultPurchaseSound && Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.muteSFX == false ) {
					NGUITools.PlaySound(defaultPurchaseSound);
				}
				
				EventDelegate del = new EventDelegate(sender,confirmFunctionName);
				del.Execute();
				
			} else {
				if(cancelSound && Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.muteSFX == false ) {
					NGUITools.PlaySound(cancelSound);
				}
				EventDelegate del = new EventDelegate(sender,cancelFunctionName);
				del.Execute();
			}
		} else {
			Debug.LogError("No sender in message");		
		}

		// The dialog hides even when no sender was set.
		topic = string.Empty;
		gameObject.SetActive(false);
	}
	
	public void OnCancelButton() {
		Deactivate( false );
	}
	
	public void OnAcceptButton() {
		Deactivate( true );
	}
	
	private void Start() {
		// When a link is missing, the dialog is neither registered nor hidden.
		if(!Validate()){ return ; }
		
		if(Singleton<MenuMainScript>.Instance && Singleton<MenuMainScript>.Instance.purchaseConfirmationMessage == null) {
			Singleton<MenuMainScript>.Instance.purchaseConfirmationMessage = this;
			// The dialog is hidden only when this instance becomes the registered one.
			gameObject.SetActive(false);
		}
	}
}
