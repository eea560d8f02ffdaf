/*
 * Base class for trigger zones. Unity's OnTriggerEnter and OnTriggerExit look for a MonsterMain on
 * the collider or its children and pass it to the virtual enter and leave handlers, whose base
 * versions invoke the public delegates. Subclasses override these handlers, and any override that
 * skips the base call also skips the delegates.
 */
using UnityEngine;

public class MonsterArea : MonoBehaviour
{
	public delegate void OnMonsterEnterAreaDelegate(MonsterMain mm);

	public delegate void OnMonsterLeaveAreaDelegate(MonsterMain mm);

	public OnMonsterEnterAreaDelegate onMonsterEnterAreaDelegate;

	public OnMonsterLeaveAreaDelegate onMonsterLeaveAreaDelegate;

	public virtual void OnMonsterEnterArea(MonsterMain mm)
	{
		if (onMonsterEnterAreaDelegate != null)
		{
			onMonsterEnterAreaDelegate(mm);
		}
	}

	private void OnTriggerEnter(Collider other)
	{
		MonsterMain monster = other.GetComponentInChildren<MonsterMain>();
		if (monster)
		{
			OnMonsterEnterArea(monster);
		}
	}

	public virtual void OnMonsterLeaveArea(MonsterMain mm)
	{
		if (onMonsterLeaveAreaDelegate != null)
		{
			onMonsterLeaveAreaDelegate(mm);
		}
	}

	private void OnTriggerExit(Collider other)
	{
		MonsterMain monster = other.GetComponentInChildren<MonsterMain>();
		if (monster)
		{
			OnMonsterLeaveArea(monster);
		}
	}

	public virtual void Awake()
	{
	}

	public virtual void OnDrawGizmos()
	{
	}
}
