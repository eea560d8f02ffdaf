/*
 * Buy-gems popup that starts the store's background billing service on Open and stops it on Close;
 * if it was opened with remember set, closing it reopens the buy-money popup.
 */
using UnityEngine;

public class MonsterMenuBuyGemsPopup : MonoBehaviour
{
	private bool remember = false;

	public void Open(bool remember)
	{
		Soomla.Store.SoomlaStore.StartIabServiceInBg();
		this.remember = remember;
		gameObject.SetActive(true);
	}

	public void Close()
	{
		Soomla.Store.SoomlaStore.StopIabServiceInBg();
		gameObject.SetActive(false);

		if (this.remember)
		{
			Singleton<MenuMainScript>.Instance.ActivateBuyMoneyPopup();	   
		}
	}
}
