/*
 * OnPurchase has an empty body, so calling it does nothing.
 */
using UnityEngine;

public class PurchaseColor : MonoBehaviour 
{
	public void OnPurchase()
	{
	}
}
