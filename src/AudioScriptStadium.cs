/*
 * Drives stadium crowd audio from game callbacks. The pre-race crowd loop starts in Start, and a
 * crowd win or fail sound plays when a monster wins or fails a stunt, while crashes play nothing.
 * Each sound is optional and is skipped when unassigned.
 */
using System;

[Serializable]
public class AudioScriptStadium : MonsterGameCallbackScript
{
	public AudioEvent AudStadiumCrowdLoopPre;

	public AudioEvent AudCrowdStuntWin;

	public AudioEvent AudCrowdStuntFail;

	public override void Start()
	{
		base.Start();
		if (AudStadiumCrowdLoopPre != null)
		{
			AudStadiumCrowdLoopPre.Play();
		}
	}

	private void Update()
	{
	}

	public override void OnMonsterWinStunt(MonsterMain mm)
	{
		if (AudCrowdStuntWin != null)
		{
			AudCrowdStuntWin.Play();
		}
	}

	public override void OnMonsterFailStunt(MonsterMain mm)
	{
		if (AudCrowdStuntFail != null)
		{
			AudCrowdStuntFail.Play();
		}
	}

	public override void OnRacerCrash(MonsterMain mm)
	{
	}
}
