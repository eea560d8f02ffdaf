/*
 * Offers a choice of currency: Coins and Gems close this popup and open the matching purchase
 * popup with remember set, so closing that one reopens the buy-money popup.
 */
using UnityEngine;

public class MonsterMenuBuyMoneyPopup : MonoBehaviour {

	public void OnEnable(){
	}

	public void Open()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	public void Coins()
	{
		Close();
		Singleton<MenuMainScript>.Instance.ActivateBuyCoinsPopup(true);
	}

	public void Gems()
	{
		Close();
		Singleton<MenuMainScript>.Instance.ActivateBuyGemsPopup(true);
	}

}
