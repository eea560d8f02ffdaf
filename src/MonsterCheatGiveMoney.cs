/*
 * Adds 10000 regular and 100 premium currency to the active profile each time `Activate` runs.
 */
using UnityEngine;

public class MonsterCheatGiveMoney : MonoBehaviour
{	
	public void Activate()
	{
		Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardCash(10000);
		Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardPremiumCash(100);
		Debug.Log("10000 coins and 100 gems added!");
	}
}
