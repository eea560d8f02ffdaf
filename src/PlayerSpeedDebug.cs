/*
 * Each frame, writes the player's speed to the attached GUIText: the active jump settings speed
 * while airborne, otherwise the accumulated horizontal speed without bonuses.
 */
using UnityEngine;

public class PlayerSpeedDebug : MonoBehaviour 
{
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		if( Singleton<RaceManager>.Instance )
		{
			MonsterMain monster = Singleton<RaceManager>.Instance.GetPlayerRacer();
			
			// Nothing is written while no jump settings are active.
			if( monster != null && monster.monsterMovement.activeJumpSettings != null )
			{
				if( monster.monsterMovement.heightState != MonsterMovement.EHeightState.grounded )
				{
					guiText.text = monster.monsterMovement.activeJumpSettings.speed.ToString();
				}
				else
				{
					guiText.text = monster.monsterMovement.accumulatedHorizontalSpeedWoBonuses.ToString();
				}
			}
		}
	}
}
