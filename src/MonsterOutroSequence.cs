/*
 * Registers with RaceManager on Start and, on activation, teleports racers onto the winning steps'
 * teleport points by racerList index. Racers beyond the number of points stay where they are. A
 * player whose raceFinalPosition is not 0, or who crashed, is sent to the last point instead.
 */
using UnityEngine;

public class MonsterOutroSequence : RaceAnimatedSequenceScript
{
	public WinningStepsScript steps;

	public override void Start()
	{
		base.Start();
		Singleton<RaceManager>.Instance.AddOutroSequence(this);
	}

	public override void Activate()
	{
		base.Activate();
		if (steps == null)
		{
			return;
		}
		for (int i = 0; i < Singleton<RaceManager>.Instance.racerList.Count; i++)
		{
			if (i >= steps.teleportPoints.Length)
			{
				break;
			}
			Transform target = steps.teleportPoints[i];
			MonsterMain mm = Singleton<RaceManager>.Instance.racerList[i];
			if (mm.controllerType == MonsterMain.ControllerType.Player && (mm.monsterRaceResult.raceFinalPosition != 0 || mm.monsterState == MonsterMain.MonsterState.RaceCrashed))
			{
				target = steps.teleportPoints[steps.teleportPoints.Length - 1];
			}
			mm.Teleport(target);
		}
	}

	private void Update()
	{
	}
}
