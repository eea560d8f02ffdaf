/*
 * Holds an inspector-set list of ranges, each a float min and max plus an int percent.
 */
using UnityEngine;

public class MonsterAIMultiplierComponent: MonoBehaviour 
{
	public MonsterAIMultiplierRange[] monsterAIMultiplierRangeBase;
}

[System.Serializable]
public class MonsterAIMultiplierRange
{
	public float min;
	public float max;
	public int percent;
}
