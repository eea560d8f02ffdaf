/*
 * Drives the debug time scale held in the static AdvancedTime.globalScaleDebug from an Inspector
 * slider and the F3 to F8 keys. Each frame the slider value is written to the static field. Any
 * key-driven change is then copied back into the slider so the two stay in step.
 */
using System;
using UnityEngine;

public class AdvancedTimeDebugControl : MonoBehaviour
{
	/// <summary>
	/// The Range attribute limits only the Inspector slider; key presses write the field directly.
	/// </summary>
	[Range(0.0f, 5.0f)]
	public float globalDebugTimeScale = 1.0f;

	void Start()
	{
	}

	void Update()
	{
		// This is pushed first, so a key press below overrides it in the same frame. Without
		// mirroring the key's value back into the slider, the next frame would undo the key.
		AdvancedTime.globalScaleDebug = globalDebugTimeScale;

		const float globaldebugscalestep = 0.2f;

		if (Input.GetKeyDown(KeyCode.F3))
		{
			AdvancedTime.globalScaleDebug = 0.1f;
			globalDebugTimeScale = AdvancedTime.globalScaleDebug;
		}
		else if (Input.GetKeyDown(KeyCode.F4))
		{
			AdvancedTime.globalScaleDebug = 0.2f;
			globalDebugTimeScale = AdvancedTime.globalScaleDebug;
		}
		else if (Input.GetKeyDown(KeyCode.F5))
		{
			AdvancedTime.globalScaleDebug = 1.0f;
			globalDebugTimeScale = AdvancedTime.globalScaleDebug;
		}
		else if (Input.GetKeyDown(KeyCode.F6))
		{
			AdvancedTime.globalScaleDebug = 2.0f;
			globalDebugTimeScale = AdvancedTime.globalScaleDebug;
		}
		else if (Input.GetKeyDown(KeyCode.F7))
		{
			// F7 steps down by 0.2 but stops at zero, so 0.1 becomes 0 rather than -0.1.
			if (AdvancedTime.globalScaleDebug > globaldebugscalestep)
				AdvancedTime.globalScaleDebug -= globaldebugscalestep;
			else
				AdvancedTime.globalScaleDebug = 0.0f;

			globalDebugTimeScale = AdvancedTime.globalScaleDebug;
		}
		else if (Input.GetKeyDown(KeyCode.F8))
		{
			if (AdvancedTime.globalScaleDebug < 5.0f)
				AdvancedTime.globalScaleDebug += globaldebugscalestep;
			else
				AdvancedTime.globalScaleDebug = 5.0f;

			globalDebugTimeScale = AdvancedTime.globalScaleDebug;
		}
	}
}
