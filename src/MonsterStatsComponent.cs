/*
 * Unity component storing base, max-upgrade and upgrade-increment MonsterStats sets.
 */
using UnityEngine;
using System;

[Serializable]
public class MonsterStatsComponent : MonoBehaviour
{
	public MonsterStats statsBase;
	public MonsterStats statsMaxUpgrade;
	public MonsterStats statsUpgradeIncrement;
}
