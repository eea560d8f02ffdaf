/*
 * Fuel popup showing the gem price to refill and the time until the next fuel unit, with a buy
 * button and a watch-video button. Activate and ActivateGet differ only in the title. Both
 * recompute the shown values through RefreshValues, which Update repeats about once a second.
 * PurchaseConfirmed and PurchaseCanceled have no callers here; their names match the ones
 * MonsterMenuPurchaseConfirmationMessage calls on its sender.
 */
using UnityEngine;
using ChartboostSDK;

public class MonsterMenuNotEnoughFuelMessage : MonoBehaviour {
	
	public UILabel titleLabel;
	public UILabel priceLabel;
	public UILabel remainingTimeLabel;
	public GameObject refill;

    public string getFuelTitle = "General/loc_fuel_title_get";
    public string lowFuelTitle = "General/loc_fuel_title";

    public GameObject m_FuelWatchVideoButton;

	private float timer;

    private int refillPrice = 0;
    private float cacheRewardVideoTimer = 1.0f;

    public void OnEnable()
    {
        // Starting at 1000 makes the first Update pass the 2-second check at once. The video
        // button is therefore shown or hidden on the first frame instead of after two seconds.
        cacheRewardVideoTimer = 1000.0f;
		m_FuelWatchVideoButton.SetActive(false);
    }

	public void Activate( int fuelcost ) {
		gameObject.SetActive(true);
		
		if( titleLabel ) {
			titleLabel.text = MonsterUtility.Localize(lowFuelTitle) ;
		}
		RefreshValues();
	}
	
	public void ActivateGet(){
		gameObject.SetActive(true);
		if( titleLabel ) {
			titleLabel.text = MonsterUtility.Localize(getFuelTitle) ;
		}
		RefreshValues();
	}
	
	public void OnButtonPressedContinue() {
		gameObject.SetActive(false);
    }

    public void OnButtonPressedBuyFuel() {
		// Nothing is bought when there is nothing to refill, which gives a price of 0.
		if(refillPrice <= 0) {
			return;
		}

        if( Singleton<MonsterProfileManager>.Instance.activeProfile.economy.canPurchase( refillPrice, true) ) {
            Singleton<MenuMainScript>.Instance.DisplayPurchaseConfirmation( this, refillPrice, true );
			gameObject.SetActive(false);
        } else {
            gameObject.SetActive(false);
            Singleton<MenuMainScript>.Instance.DisplayNotEnoughCashMessage(refillPrice,true );
        }
    }

	private void Update() {
		if(remainingTimeLabel) {
			// This one-second refresh uses RealTime.deltaTime and runs only when a remaining-time
			// label is linked; the video check below uses Time.deltaTime.
			timer += RealTime.deltaTime;
			if(timer > 1.0f) {
				timer = 0.0f;
				RefreshValues();			
			}
		}

        cacheRewardVideoTimer += Time.deltaTime;
		// Every two seconds this asks Chartboost whether a rewarded video is ready and requests
		// caching one if not. The video button is shown only when a video is ready.
		if (cacheRewardVideoTimer >= 2.0f )
		{
			bool rewardedVideoLoaded = CBExternal.hasRewardedVideo(CBLocation.Default);
			if(!rewardedVideoLoaded){
				CBExternal.cacheRewardedVideo(CBLocation.Default);
			}
			if(m_FuelWatchVideoButton != null) {
				m_FuelWatchVideoButton.SetActive(rewardedVideoLoaded);
			}
            cacheRewardVideoTimer = 0.0f;
		}
    }

	private void RefreshValues(){
		int fuelToRefill = Singleton<MonsterFuelManager>.Instance.fuelToRefill;
		// Price is units missing times gems per unit; for example, 3 units at 5 gems costs 15.
		refillPrice = fuelToRefill * Singleton<MonsterFuelManager>.Instance.gemsPerFuelUnit;
		
		if( priceLabel ) {
			priceLabel.text = refillPrice.ToString();
		}
		
		float remTime = Singleton<MonsterFuelManager>.Instance.remainingTimeInSeconds;
		
		// For example, 125.7 seconds gives 2 minutes and floor(5.7) = 5 seconds, shown as 2:05.
		int minutes = Mathf.FloorToInt( remTime / 60 );
		int seconds = Mathf.FloorToInt( remTime - minutes * 60);
		
		// Shows FULL when nothing needs refilling, and the refill group is shown only when
		// something does.
		remainingTimeLabel.text = ( fuelToRefill <= 0 ? "FULL" : System.String.Format("{0:0}:{1:00}", minutes, seconds) );
		
		if(refill) { refill.SetActive(fuelToRefill > 0);}
	}

    private void PurchaseCanceled() {
    }

    private void PurchaseConfirmed() {
        Singleton<MonsterFuelManager>.Instance.BuyFuel();
    }
}
