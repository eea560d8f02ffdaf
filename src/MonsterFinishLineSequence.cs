/*
 * Plays a finish-line animated sequence when the player enters activateArea. It tells RaceManager
 * the finish sequence has started, then picks a random close-finish sequence if another racer is
 * within closeDistance along z, or a random normal one otherwise. On leaving, it deactivates the
 * sequence and reports that it is done. The leave handler is moved onto the chosen sequence's
 * deactivateArea when that area exists, so the sequence ends where that area is left.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterFinishLineSequence : MonoBehaviour
{
	public List<RaceAnimatedSequenceScript> closeFinishSequence;

	public List<RaceAnimatedSequenceScript> normalFinishSequence;

	public MonsterArea activateArea;

	public MonsterArea activateAreaNoSequence;

	public float closeDistance = 10f;

	private RaceAnimatedSequenceScript activeSequence;

	public void OnMonsterEnterArea(MonsterMain mm)
	{
		if (closeFinishSequence.Count == 0)
		{
			return;
		}
		if (mm.controllerType == MonsterMain.ControllerType.Player)
		{
			Singleton<RaceManager>.Instance.OnRacerFinishSequenceStart(mm);
			// Starts at 1000, so a race with no other racers counts as not close unless
			// closeDistance is at least 1000.
			float closestGap = 1000f;
			for (int i = 0; i < Singleton<RaceManager>.Instance.racerList.Count; i++)
			{
				MonsterMain monsterMain = Singleton<RaceManager>.Instance.racerList[i];
				if (monsterMain != mm)
				{
					float playerZ = mm.gameObject.transform.position.z;
					float otherZ = monsterMain.gameObject.transform.position.z;
					// Only z is compared. For example, a player at z 100 and a rival at 93 give a
					// gap of 7, within the default closeDistance of 10.
					float gap = Mathf.Abs(otherZ - playerZ);
					if (gap < closestGap)
					{
						closestGap = gap;
					}
				}
			}
			if (closestGap <= closeDistance)
			{
				activeSequence = closeFinishSequence[Random.Range(0, closeFinishSequence.Count)];
				activeSequence.Activate();
			}
			else
			{
				activeSequence = normalFinishSequence[Random.Range(0, normalFinishSequence.Count)];
				activeSequence.Activate();
			}
			if (activeSequence == null)
			{
				activateArea.onMonsterLeaveAreaDelegate -= OnMonsterLeaveArea;
				activateAreaNoSequence.onMonsterLeaveAreaDelegate += OnMonsterLeaveArea;
				return;
			}
			activateAreaNoSequence.onMonsterLeaveAreaDelegate -= OnMonsterLeaveArea;
			MonsterArea deactivateArea = activeSequence.deactivateArea;
			if (deactivateArea)
			{
				deactivateArea.onMonsterLeaveAreaDelegate += OnMonsterLeaveArea;
				activateArea.onMonsterLeaveAreaDelegate -= OnMonsterLeaveArea;
			}
			else
			{
				// Removing before adding leaves exactly one subscription of the handler on
				// activateArea, which Start also subscribes.
				activateArea.onMonsterLeaveAreaDelegate -= OnMonsterLeaveArea;
				activateArea.onMonsterLeaveAreaDelegate += OnMonsterLeaveArea;
			}
		}
	}

	public void OnMonsterLeaveArea(MonsterMain mm)
	{
		if (mm.controllerType == MonsterMain.ControllerType.Player)
		{
			if (activeSequence)
			{
				activeSequence.Deactivate();
			}
			Singleton<RaceManager>.Instance.OnRacerFinishSequenceDone(mm);
		}
	}

	private void Start()
	{
		if (activateArea)
		{
			activateArea.onMonsterEnterAreaDelegate += OnMonsterEnterArea;
			activateArea.onMonsterLeaveAreaDelegate += OnMonsterLeaveArea;
		}
	}

	private void Update()
	{
	}
}
