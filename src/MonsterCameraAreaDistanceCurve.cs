/*
 * A blend-camera area for the player. On entry it registers with MonsterCameraManager, and each
 * frame it computes blendvalue. By default blendvalue comes from the player's progress along the
 * collider's z extent, mapped through the curve taken from curvePrefab's CurveObject. When
 * timeInsteadOfDistance is positive, it comes from elapsed time instead. Entries and exits count
 * only when the jump's failure state matches activateOnMiss.
 */
using UnityEngine;

public class MonsterCameraAreaDistanceCurve : MonsterArea
{
	public GameObject curvePrefab;

	private AnimationCurve curve;

	[HideInInspector]
	public bool triggered;

	private MonsterMain player;

	public GameObject targetObject;

	[HideInInspector]
	public Camera targetCamera;

	public bool noTransition;

	[HideInInspector]
	public float timeInsteadOfDistance = -1f;

	public bool activateOnMiss;

	[HideInInspector]
	public float timeActive;

	[HideInInspector]
	public float normalizeddist;

	[HideInInspector]
	public float blendvalue;

	public override void OnMonsterEnterArea(MonsterMain mm)
	{
		// With activateOnMiss set, only failed jumps trigger the area; otherwise only successful
		// ones do.
		if (mm.controllerType == MonsterMain.ControllerType.Player && ((activateOnMiss && mm.monsterMovement.wasFailJump()) || (!activateOnMiss && !mm.monsterMovement.wasFailJump())))
		{
			triggered = true;
			player = mm;
			Singleton<MonsterCameraManager>.Instance.OnEnterBlendCameraArea(this);
			if (timeInsteadOfDistance > 0f)
			{
				timeActive = 0f;
			}
		}
	}

	public override void OnMonsterLeaveArea(MonsterMain mm)
	{
		// In timed mode the area stays active after its collider is left, and Update ends it once
		// the time has run out.
		if (triggered && timeInsteadOfDistance > 0f)
		{
			return;
		}
		if (mm.controllerType == MonsterMain.ControllerType.Player && ((activateOnMiss && mm.monsterMovement.wasFailJump()) || (!activateOnMiss && !mm.monsterMovement.wasFailJump())))
		{
			triggered = false;
			player = null;
			Singleton<MonsterCameraManager>.Instance.OnExitBlendCameraArea(this);
		}
	}

	private void Start()
	{
		if (targetObject)
		{
			targetCamera = targetObject.GetComponentInChildren<Camera>();
			targetCamera.gameObject.SetActive(false);
			targetObject.SetActive(false);
		}
		if (curvePrefab)
		{
			CurveObject curveObject = curvePrefab.GetComponent<CurveObject>();
			if (curveObject)
			{
				curve = curveObject.curve;
			}
		}
	}

	private void Update()
	{
		if (!triggered || player == null)
		{
			return;
		}
		if (timeInsteadOfDistance <= 0f)
		{
			// Only z is kept, so distance is measured along the track to the collider's far end.
			// For example, a z extent of 10 with the player 5 units before the far end gives 1 -
			// 5/20 = 0.75.
			Vector3 position = player.transform.position;
			position.x = 0f;
			position.y = 0f;
			Vector3 areaEnd = base.transform.position;
			areaEnd.x = 0f;
			areaEnd.y = 0f;
			float z = base.collider.bounds.extents.z;
			areaEnd.z += z;
			float distance = Vector3.Distance(position, areaEnd);
			float length = z * 2f;
			normalizeddist = 1f - distance / length;
			normalizeddist = Mathf.Clamp(normalizeddist, 0f, 1f);
			blendvalue = curve.Evaluate(normalizeddist);
			return;
		}
		timeActive += Time.deltaTime;
		blendvalue = timeActive / timeInsteadOfDistance;
		if (blendvalue >= 1f)
		{
			// triggered is cleared first so that the timed-mode guard in OnMonsterLeaveArea lets
			// this exit go through.
			triggered = false;
			OnMonsterLeaveArea(player);
		}
	}

	public override void OnDrawGizmos()
	{
	}
}
