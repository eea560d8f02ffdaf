using UnityEngine;

/// <summary>
/// Holds a curve asset that other scripts read.
/// </summary>
public class CurveObject : MonoBehaviour {

	// Animation Curve here
	public AnimationCurve curve;
   
}
