using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the race's bots and the player, and holds back bots that run too far ahead of the player:
/// such a bot is made to fail its jumps, all at one fail area per obstacle.
/// </summary>
public class MonsterAIManager : Singleton<MonsterAIManager>
{
	/// <summary>
	/// How far along the track (z) a bot may lead the player before it is made to fail.
	/// </summary>
	public float maxLeadOverPlayer = 10.0f;

	[HideInInspector]
	public MonsterMain player;

	/// <summary>
	/// The fail area picked on the obstacle being failed; null when that obstacle has none.
	/// </summary>
	[HideInInspector]
	public ObstacleChildScript selectedFailArea;

	List<MonsterMain> aiList = new List<MonsterMain>();
	ObstacleRootScript selectedFailRoot;

	public void AddAI(MonsterMain main)
	{
		// Bots of an earlier race are destroyed by now.
		aiList.RemoveAll(m => m == null);

		if (!aiList.Contains(main))
		{
			aiList.Add(main);
		}
	}

	/// <summary>
	/// True when this bot, in an obstacle area, leads the player by more than maxLeadOverPlayer.
	/// The first such bot on an obstacle picks one of its fail areas, and later bots there use the
	/// same one.
	/// </summary>
	public bool ShouldMonsterFail(MonsterMain main)
	{
		if (player == null || !aiList.Contains(main))
		{
			return false;
		}

		ObstacleChildScript area = main.monsterCollision.currentObstacleChild;
		if (area == null || area.obstacleParent == null)
		{
			return false;
		}

		float lead = main.transform.position.z - player.transform.position.z;
		if (lead <= maxLeadOverPlayer)
		{
			return false;
		}

		ObstacleRootScript root = area.obstacleParent;
		if (root != selectedFailRoot)
		{
			selectedFailRoot = root;
			selectedFailArea = null;
			if (root.failAreas.Count > 0)
			{
				selectedFailArea = root.failAreas[Random.Range(0, root.failAreas.Count)];
			}
		}

		return true;
	}
}
