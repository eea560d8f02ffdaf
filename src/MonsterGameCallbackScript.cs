/*
 * Base component for race callbacks. Every race, stunt and state handler is an empty virtual that
 * subclasses override. Start registers the instance as GameManager's monsterGameCallbackScript
 * when a GameManager instance exists.
 */
using UnityEngine;
using OBRIFEN;

public class MonsterGameCallbackScript : MonoBehaviour 
{
	/// <summary>
	/// Subclasses that override Start need to call base.Start to keep this registration.
	/// </summary>
	public virtual void Start () 
	{
		if (Singleton<GameManager>.Instance)
		{
			Singleton<GameManager>.Instance.monsterGameCallbackScript = this;
		}
	}

	void Update () 
	{	
	}

	public virtual void OnRacerReachFinish(MonsterMain mm)
	{
	}

	public virtual void OnRacerCrash(MonsterMain mm)
	{
	}

	public virtual void OnRacerMissJump(MonsterMain mm)
	{
	}

	public virtual void OnRacerJumpFinished(MonsterMain mm)
	{

	}

	public virtual void OnMonsterActivateStunt(MonsterMain mm)
	{
	}

	public virtual void OnMonsterWinStunt(MonsterMain mm)
	{
	}

	public virtual void OnMonsterFailStunt(MonsterMain mm)
	{
	}

	public virtual void OnStateIntroStart()
	{
	}

	public virtual void OnStateCountdownStart()
	{
	}

	public virtual void OnStateRaceStart()
	{
	}

	public virtual void OnStateFinishLineStart()
	{
	}

	public virtual void OnStateOutroStart()
	{
	}
}
