/*
 * Builds combinedStats, the stats a monster races with, from the user stats scaled by
 * GameManager's global modifiers. For bots it also raises top speed toward the player's.
 */
using UnityEngine;


public class MonsterStatsEngine : MonsterComponent
{
	public MonsterStats userStats = null;
	public MonsterStats combinedStats = null;

	public override void Initialize( MonsterMain m )
	{
		base.Initialize( m );
	}
	
	public void SetUserStats(MonsterStats us)
	{
		userStats = us;
		CombineStats();
	}
	
	public void SetupBaseStats()
	{
		CombineStats();
	}
	
	public void CombineStats()
	{
		if ( combinedStats == null )
		{
			combinedStats = new MonsterStats();
		}
		else
		{
			// Reset sets every value to zero, so the result comes only from userStats; a null
			// userStats leaves everything at zero.
			combinedStats.Reset();
		}
		
		combinedStats.Add(userStats);
		
		if ( Singleton<GameManager>.Instance )
		{
			combinedStats.acceleration.value *= Singleton<GameManager>.Instance.globalModifiers.accelerationModifier;
			combinedStats.maxRunSpeed.value *= Singleton<GameManager>.Instance.globalModifiers.speedModifier;
			combinedStats.boostChargeRate.value *= Singleton<GameManager>.Instance.globalModifiers.boostChargeModifier;
			
			// let ai racers catch up with the player's top speed
			if ( main.controllerType == MonsterMain.ControllerType.Bot )
			{
				MonsterMain player = Singleton<RaceManager>.Instance.GetPlayerRacer();
				float playerMaxSpeed = player.monsterStats.combinedStats.maxRunSpeed.value;
				float speedDifference = 0.0f;
				speedDifference = playerMaxSpeed - combinedStats.maxRunSpeed.value;
				// Only a slower bot is adjusted. For example, a player at 20, a bot at 15 and
				// aiSpeedAdjust 0.5 give the bot 17.5. The result depends on the player's
				// combinedStats already having been computed.
				if ( speedDifference > 0.0f )
				{
					combinedStats.maxRunSpeed.value += speedDifference * Singleton<GameManager>.Instance.globalModifiers.aiSpeedAdjust;
				}
			}
		}
	}
	
	public void OnSpawnFinalize()
	{
		SetupBaseStats();
		CombineStats();
	}

	public override void UpdateComponent()
	{
		bool updateSpeed = false;
		
		if (updateSpeed)
		{
			CombineStats();
		}
	}
}
