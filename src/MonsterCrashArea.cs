/// <summary>
/// Runs the base enter callbacks, then crashes any entering monster whose jump failed, or every
/// entering monster when forceCrash is set.
/// </summary>
public class MonsterCrashArea : MonsterArea
{
	public bool forceCrash;

	public override void OnMonsterEnterArea(MonsterMain mm)
	{
		base.OnMonsterEnterArea(mm);
		if (forceCrash || mm.monsterMovement.wasFailJump())
		{
			mm.DoCrash();
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}

	public override void OnDrawGizmos()
	{
		base.OnDrawGizmos();
	}
}
