/*
 * A modal screen for deliveries with two modes. ActivateAsNotification shows only the OK button,
 * with a message for a bike, a part or several deliveries. Activate offers to speed up a pending
 * delivery, priced in gems from the remaining minutes, or free the first time. Buying goes through
 * a queued purchase: OnBuyButtonPressed checks funds, stores a DeliveryPurchase and asks the main
 * menu to confirm. PurchaseConfirmed or PurchaseCanceled then uses or drops that purchase.
 */
using UnityEngine;
using OBRIFEN;

public class MonsterMenuDeliveryScreen : MonoBehaviour {
	public I2.Loc.Localize message;
	public GameObject exitButton;
	public UILabel priceLabel;
	public GameObject okButton;
	public GameObject buyButton;
	
	public string  partDelieveredNormallyLocID = string.Empty;
	public string bikeDelieveredNormallyLocID = string.Empty;
	public string multipleDelieveredNormallyLocID = string.Empty;
	public string firstTimeLocID = string.Empty;
	public string payToSkipDeliveryLocID = string.Empty;

	private int currentPrice;
	private OBRIFEN.DeliveryBase selectedDelivery;

	private DeliveryPurchase queuedDeliveryPurchase;

	/// <summary>
	/// A snapshot of price, currency kind and delivery taken when Buy is pressed, so confirmation
	/// charges the price that was shown even if the timer has moved since.
	/// </summary>
	public class DeliveryPurchase{
		public int price;
		public bool premium = true;
		public OBRIFEN.DeliveryBase delivery;

		public DeliveryPurchase(int _price, bool _premium, OBRIFEN.DeliveryBase d){
			price = _price;
			premium = _premium;
			delivery = d;
		}
	}

	[ContextMenu ("Validate")]
	public bool Validate(){
		bool valid = true;
		if (message == null){
			Utility.EditorMessage(gameObject, "Message Label!", "Link Message Label!", true);
			valid = false;
		}
		if (priceLabel == null){
			Utility.EditorMessage(gameObject, "Price Label!", "Link Price Label!", true);
			valid = false;
		}
		
		if (buyButton == null){
			Utility.EditorMessage(gameObject, "Buy Button!", "Link Buy Button!", true);
			valid = false;
		}
		
		if (exitButton == null){
			Utility.EditorMessage(gameObject, "Exit Button!", "Link Exit Button!", true);
			valid = false;
		} else if (!MonsterUtility.MenuLinkButtonOnClick(exitButton, this, "OnExitButtonPressed")){
			Utility.EditorMessage(gameObject, "Exit Button!", "Exit button UI script not found!", true);
			valid = false;
		}

		if (okButton == null){
			Utility.EditorMessage(gameObject, "OK Button!", "Link OK Button!", true);
			valid = false;
		} else if (!MonsterUtility.MenuLinkButtonOnClick(okButton, this, "OnExitButtonPressed")){
			Utility.EditorMessage(gameObject, "OK Button!", "OK button UI script not found!", true);
			valid = false;
		}

		return valid;
	}

	public void ActivateAsNotification(DeliveryBase dbcopy, bool multiple){
		// The multiple flag takes precedence over the single delivery, and with no flag and a null
		// delivery the message term is left as it was.
		if (multiple){
			message.Term = multipleDelieveredNormallyLocID;
		}else if (dbcopy != null){
			if (dbcopy.type == DeliveryBase.eType.tVehicle){
				message.Term = bikeDelieveredNormallyLocID;
			} else {
				message.Term = partDelieveredNormallyLocID;
			}
		}
		
		okButton.SetActive(true);
		buyButton.SetActive(false);
		exitButton.SetActive(false);
		gameObject.SetActive(true);
	}
	
	public void Activate(DeliveryBase db, bool firsttime){
		okButton.SetActive(false);
		buyButton.SetActive(true);
		selectedDelivery = db;
		
		long remainingTime = db.GetRemainingTime();
		double minutes = MonsterUtility.TicksToSeconds(remainingTime) / 60.0;
		// The price is the remaining minutes times the gem ratio, rounded up, with a minimum of 1.
		// For example, 90 seconds at ratio 2 gives 1.5 × 2 = 3 gems, and 10 seconds gives
		// ceil(0.33) = 1.
		currentPrice = (int)Mathf.Max(1, Mathf.CeilToInt((float)(minutes * Singleton<DeliveryManager>.Instance.minutesToGemsRatio)) );
		
		// The first-time offer overrides the computed price with 0 and hides the exit button, so
		// the only way out is Buy.
		if (firsttime){
			priceLabel.text = "FREE";
			currentPrice = 0;
			message.Term = firstTimeLocID;
			exitButton.SetActive(false);
		} else {
			exitButton.SetActive(true);
			message.Term = payToSkipDeliveryLocID;
			priceLabel.text = currentPrice.ToString();
		}
		
		gameObject.SetActive(true);
	}
	
	public void Deactivate(){
		gameObject.SetActive(false);
	}
	
	public void OnExitButtonPressed(){
		Deactivate();
	}
	
	public void OnBuyButtonPressed(){
		// The true flag is the same premium flag stored in the queued purchase, so the funds check
		// and the later charge use one currency.
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.canPurchase(currentPrice, true)){
			queuedDeliveryPurchase = new DeliveryPurchase(currentPrice, true, selectedDelivery);

			Singleton<MenuMainScript>.Instance.DisplayPurchaseConfirmation(this, (int)currentPrice, true, "Delivery");
		} else {
			Singleton<MenuMainScript>.Instance.DisplayNotEnoughCashMessage((int)currentPrice, true);
		}
	}
	
	public void PurchaseCanceled(){
		queuedDeliveryPurchase = null;
	}

	public void PurchaseConfirmed(){
		// This guards against confirmation arriving after the purchase was cancelled or never
		// queued.
		if (queuedDeliveryPurchase == null){
			Debug.LogError ("Queued Delivery purchase got lost!");
			return;
		}
		
		SpeedUpDelivery();
		// This marks the free delivery used on every confirmation, so later offers from the
		// delivery panel are priced.
		Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.UseFreeDelivery();
		
		queuedDeliveryPurchase = null;
		
		Deactivate();
	}

	public void SpeedUpDelivery(){
		// Only a successful charge completes the delivery and saves the profile, and a failed
		// charge changes neither.
		if (Singleton<MonsterProfileManager>.Instance.activeProfile.economy.Purchase(queuedDeliveryPurchase.price, queuedDeliveryPurchase.premium)){
			Singleton<DeliveryManager>.Instance.PurchaseDelivery(queuedDeliveryPurchase.delivery);
			Singleton<MonsterProfileManager>.Instance.SaveProfile();
			
			// Only vehicle deliveries unlock this achievement; part deliveries do not.
			if (queuedDeliveryPurchase.delivery.type == DeliveryBase.eType.tVehicle){
				Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_Patience");
			}
		}
	}

	// Use this for initialization
	void Start () {
		Validate();
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
