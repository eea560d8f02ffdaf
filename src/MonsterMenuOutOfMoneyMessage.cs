/*
 * Tells the player they cannot afford a price, showing the gold icon or the gem icon depending on
 * premium. Shop hides the popup and opens the gem store or the coin store for the same currency.
 */
using UnityEngine;

public class MonsterMenuOutOfMoneyMessage : MonoBehaviour {
	
	public UILabel priceLabel;
	public UISprite gold;
	public UISprite gem;
	public UIButton cancelButton;
	public UIButton shopButton;
	
	/// <summary>
	/// Remembered from Open so that Shop knows which store to open.
	/// </summary>
	private bool premium;
	
	public void Open( int price, bool premium ){
		gameObject.SetActive(true);
		this.premium = premium;
		
		if( priceLabel ) {
			priceLabel.text = price.ToString();
		}
		
		if( gold ) {
			gold.gameObject.SetActive(!premium);
		}
		if( gem ) {
			gem.gameObject.SetActive(premium);
		}
	}
	
	public void Cancel() {
		gameObject.SetActive(false);
	}
	
	public void Shop() {
		gameObject.SetActive(false);
		if(premium){
			Singleton<MenuMainScript>.Instance.ActivateBuyGemsPopup( false );
		} else {
			Singleton<MenuMainScript>.Instance.ActivateBuyCoinsPopup( false );
		}
	}
}
