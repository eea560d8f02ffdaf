/*
 * Component holding one MonsterStatsComponent reference in a serialized field.
 */
using UnityEngine;

public class MonsterStatsComponentLink : MonoBehaviour 
{
	public MonsterStatsComponent statsLink = null;
}
