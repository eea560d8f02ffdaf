/*
 * When a monster enters below requiredBikeSpeed times the global speed modifier, smashObject
 * starts turning toward the identity rotation, closing 5% of the remaining angle each frame. The
 * swing sound plays once, guarded by played. smash is never cleared, so the rotation continues
 * every frame afterwards.
 */
using UnityEngine;

public class MonsterSmashArea : MonsterArea
{
	private Quaternion lookRotation;

	public AudioEvent audObstacleSwing;

	public bool played;

	public GameObject smashObject;

	public float smooth = 20f;

	private bool smash;

	public float requiredBikeSpeed = 30f;

	public override void OnMonsterEnterArea(MonsterMain mm)
	{
		Debug.Log(mm.monsterMovement.activeJumpSettings.speed);
		if (mm.monsterMovement.activeJumpSettings.speed < requiredBikeSpeed * Singleton<GameManager>.Instance.globalModifiers.speedModifier)
		{
			smash = true;
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
		if (smash)
		{
			if (audObstacleSwing && !audObstacleSwing.IsPlaying() && !played)
			{
				audObstacleSwing.Play();
				played = true;
			}
			Quaternion b = Quaternion.AngleAxis(0f, new Vector3(0f, 1f, 0f));
			smashObject.transform.rotation = Quaternion.Slerp(smashObject.transform.rotation, b, 0.05f);
		}
	}
}
