/// <summary>
/// Runs the base enter callbacks, then switches on AI boost for bot-controlled monsters only.
/// </summary>
public class MonsterAIBoostArea : MonsterArea
{
	public override void OnMonsterEnterArea(MonsterMain mm)
	{
		base.OnMonsterEnterArea(mm);
		if (mm.controllerType == MonsterMain.ControllerType.Bot)
		{
			mm.monsterAI.SetBoost(true);
		}
	}
}
