/*
 * Fires the player racer's boost from a tutorial callback, if one exists.
 */
using UnityEngine;

public class BoostActivateTutorialScript : MonoBehaviour
{
	public void OnActivate()
	{
		var pm = Singleton<RaceManager>.Instance.GetPlayerRacer();
		if ( pm )
		{
			pm.monsterMovement.boost.Activate();
		}
	}
}
