/*
 * Moves an entering monster to its waypoint's initial position over several frames. Its collider
 * is disabled, the monster is moved a frame later, and a frame after that its obstacle references
 * are cleared and the collider is re-enabled.
 */
using System.Collections;
using UnityEngine;

public class MonsterTeleportToStart : MonsterArea
{
	public override void OnMonsterEnterArea(MonsterMain mm)
	{
		base.OnMonsterEnterArea(mm);
		StartCoroutine(TeleportFinalize(mm));
	}

	private IEnumerator TeleportFinalize(MonsterMain mm)
	{
		mm.collider.enabled = false;
		yield return null;
		mm.gameObject.transform.position = mm.monsterWaypoint.GetInitialPosition();
		yield return null;
		mm.monsterCollision.currentObstacleRoot = null;
		mm.monsterCollision.currentObstacleChild = null;
		mm.collider.enabled = true;
		yield return null;
	}
}
