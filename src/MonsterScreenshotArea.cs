/*
 * Holds the cameras for a screenshot area and, when none are assigned, defaults in Start to every
 * Camera under the parent. Entering the area only runs the base callbacks.
 */
using UnityEngine;

public class MonsterScreenshotArea : MonsterArea
{
	public Camera[] cameras;

	public bool captureAll;

	[HideInInspector]
	public bool disableCameraOnDone = true;

	private void Start()
	{
		if (cameras == null || cameras.Length == 0)
		{
			cameras = base.transform.parent.GetComponentsInChildren<Camera>();
		}
	}

	private void Update()
	{
	}

	public override void OnMonsterEnterArea(MonsterMain mm)
	{
		base.OnMonsterEnterArea(mm);
	}
}
