/*
 * When a monster enters with a jump speed below requiredBikeSpeed times the global speed modifier,
 * holeFiller starts moving along movementDirection at speedOfFill. It moves until its local y
 * reaches heightToGo, going down by default or up when bigger is set. While it moves, the fall
 * sound restarts whenever it is not playing and the shadow animator runs at 1.6. On arrival the
 * fall sound stops, the collision sound plays, the shadow freezes and y is snapped to heightToGo.
 */
using UnityEngine;

public class MonsterMoveObstacle : MonsterArea
{
	public AudioEvent audObstacleColl;

	public AudioEvent audObstacleFall;

	public GameObject holeFiller;

	public float heightToGo;

	public float speedOfFill;

	public Vector3 movementDirection;

	public float requiredBikeSpeed = 30f;

	public bool bigger;

	private bool moveObstacle;

	public Animator shadow;

	public override void OnMonsterEnterArea(MonsterMain mm)
	{
		// For example, a requiredBikeSpeed of 30 and a modifier of 1.2 give a threshold of 36, and
		// slower entries start the move.
		if (mm.monsterMovement.activeJumpSettings.speed < requiredBikeSpeed * Singleton<GameManager>.Instance.globalModifiers.speedModifier)
		{
			moveObstacle = true;
			if (shadow)
			{
				shadow.speed = 1.6f;
			}
		}
	}

	private void Start()
	{
		if (shadow)
		{
			shadow.speed = 0f;
		}
	}

	private void Update()
	{
		if (moveObstacle)
		{
			if (audObstacleFall && !audObstacleFall.IsPlaying())
			{
				audObstacleFall.Play();
			}
			if (!bigger)
			{
				if (holeFiller.transform.localPosition.y <= heightToGo)
				{
					if (audObstacleColl && !audObstacleColl.IsPlaying())
					{
						if (audObstacleFall) audObstacleFall.Stop(true);
						audObstacleColl.Play();
					}
					moveObstacle = false;
					if (shadow)
					{
						shadow.speed = 0f;
					}
					// Snapping removes the overshoot left by the last frame's step.
					holeFiller.transform.localPosition = new Vector3(holeFiller.transform.localPosition.x, heightToGo, holeFiller.transform.localPosition.z);
				}
				else
				{
					holeFiller.transform.Translate(movementDirection * Time.deltaTime * speedOfFill);
				}
			}
			else if (holeFiller.transform.localPosition.y >= heightToGo)
			{
				if (audObstacleColl && !audObstacleColl.IsPlaying())
				{
					if (audObstacleFall) audObstacleFall.Stop(true);
					audObstacleColl.Play();
				}
				moveObstacle = false;
				if (shadow)
				{
					shadow.speed = 0f;
				}
				holeFiller.transform.localPosition = new Vector3(holeFiller.transform.localPosition.x, heightToGo, holeFiller.transform.localPosition.z);
			}
			else
			{
				holeFiller.transform.Translate(movementDirection * Time.deltaTime * speedOfFill);
			}
		}
	}
}
