/*
 * Blends a Vector3 linearly, and a Quaternion by Slerp, from the current value toward the latest
 * Set target. Update adds its argument to a factor clamped to 0 to 1. Reset sets the factor to 1,
 * so the next Update lands on the target.
 */
using UnityEngine;

public class Vector3LinearInterpolator
{
	Vector3 curval = Vector3.zero;
	Vector3 oldval = Vector3.zero;
	Vector3 oldtonewdelta = Vector3.zero;
	float interpfac = 0;

	public void Set(Vector3 newtarget)
	{
		oldtonewdelta = newtarget;
		oldval = curval;
		oldtonewdelta -= oldval;
		interpfac = 0;
	}

	public Vector3 Update(float interpdelta)
	{
		interpfac += interpdelta;
		interpfac = Mathf.Clamp(interpfac, 0.0f, 1.0f);
		curval = interpfac * oldtonewdelta + oldval;
		return curval;
	}

	public void Reset()
	{
		interpfac = 1;
	}
}

public class QuaternionLinearInterpolator
{
	Quaternion oldrot = Quaternion.identity;
	Quaternion newrot = Quaternion.identity;
	Quaternion currot = Quaternion.identity;
	float interpfac = 0;

	/// <summary>
	/// Starts from currot, the last Update result, so retargeting mid-blend continues from the
	/// rotation already shown.
	/// </summary>
	public void Set(Quaternion rot)
	{
		oldrot = currot;
		newrot = rot;
		interpfac = 0;
	}

	public Quaternion Update(float interpdelta)
	{
		interpfac += interpdelta;
		interpfac = Mathf.Clamp(interpfac, 0.0f, 1.0f);
		currot = Quaternion.Slerp(oldrot, newrot, interpfac);
		return currot;
	}

	public void Reset()
	{
		interpfac = 1;
	}
}
