/*
 * Moves a value linearly from where it currently is toward the latest Set target.
 */
using UnityEngine;

public class FloatLinearInterpolator
{
	float curval = 0;
	float oldval = 0;
	float oldtonewdelta = 0;
	float interpfac = 0;

	public void Set(float newtarget)
	{
		oldtonewdelta = newtarget;
		oldval = curval;
		oldtonewdelta -= oldval;
		interpfac = 0;
	}

	public float Update(float interpdelta)
	{
		interpfac += interpdelta;
		interpfac = Mathf.Clamp(interpfac, 0.0f, 1.0f);
		curval = interpfac * oldtonewdelta + oldval;
		return curval;
	}

	/// <summary>
	/// Puts the factor at 1, so the next Update returns the target.
	/// </summary>
	public void Reset()
	{
		interpfac = 1;
	}
}
