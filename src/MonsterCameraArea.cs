/*
 * When the player enters, this trigger area switches MonsterCameraManager to itself and plays an
 * activation time-scale curve. On exit it returns the camera and plays a deactivation curve. While
 * a TimeScaleCurve is active, it writes its value into AdvancedTime.scaleGame1 every frame and
 * advances by AdvancedTime.dtSystem.
 */
using System;
using UnityEngine;

public class MonsterCameraArea : MonsterArea
{
	[Serializable]
	public class TimeScaleCurve
	{
		private bool active;

		private float time;

		public AnimationCurve curve;

		public void Activate()
		{
			// A curve with no keys is never activated, so Update never indexes keys[length - 1] on
			// an empty array.
			if (curve.length >= 1)
			{
				active = true;
				time = 0f;
			}
		}

		public void Deactivate()
		{
			active = false;
		}

		public float Update(float dt)
		{
			if (active)
			{
				float scale = curve.Evaluate(time);
				AdvancedTime.scaleGame1 = scale;
				Keyframe keyframe = curve.keys[curve.length - 1];
				// The curve stops once time reaches the last key, after that frame's value has
				// been written. For example, keys ending at 0.5 with dt 0.2 write values at 0,
				// 0.2, 0.4 and 0.6, then stop.
				if (time >= keyframe.time)
				{
					Deactivate();
				}
				time += dt;
				return scale;
			}
			// -1 marks an inactive curve; the callers in Update ignore the returned value.
			return -1f;
		}

		public float GetStartCurveValue()
		{
			if (curve.keys.Length > 0)
			{
				return curve.Evaluate(curve.keys[0].time);
			}
			return 1f;
		}
	}

	public TimeScaleCurve activateTimeScaleCurve;

	public TimeScaleCurve deactivateTimeScaleCurve;

	public bool cameraFollowsPlayer;

	public MonsterCameraController monsterCameraController;

	public override void Awake()
	{
		base.Awake();
		if (!monsterCameraController)
		{
			// Falls back to a controller among the parent's children, and whichever controller is
			// found starts deactivated.
			monsterCameraController = base.transform.parent.gameObject.GetComponentInChildren<MonsterCameraController>();
		}
		if (monsterCameraController)
		{
			monsterCameraController.Deactivate();
		}
	}

	public override void OnMonsterEnterArea(MonsterMain mm)
	{
		base.OnMonsterEnterArea(mm);
		if (mm.controllerType == MonsterMain.ControllerType.Player)
		{
			Activate();
		}
	}

	public override void OnMonsterLeaveArea(MonsterMain mm)
	{
		base.OnMonsterLeaveArea(mm);
		if (mm.controllerType == MonsterMain.ControllerType.Player)
		{
			Deactivate();
		}
	}

	public void Activate()
	{
		activateTimeScaleCurve.Activate();
		deactivateTimeScaleCurve.Deactivate();
		Singleton<MonsterCameraManager>.Instance.ActivateCameraArea(this);
	}

	public void Deactivate()
	{
		activateTimeScaleCurve.Deactivate();
		deactivateTimeScaleCurve.Activate();
		Singleton<MonsterCameraManager>.Instance.DeactivateCameraArea();
	}

	private void Update()
	{
		activateTimeScaleCurve.Update(AdvancedTime.dtSystem);
		deactivateTimeScaleCurve.Update(AdvancedTime.dtSystem);
	}
}
