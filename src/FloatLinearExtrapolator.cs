/*
 * Turns successive Set values into a per-second rate, and Update scales that rate by dt to give an
 * increment.
 */
using UnityEngine;

public class FloatLinearExtrapolator
{
	float End = 0;

	float Delta = 0;
	float EndTime = 0;

	float DeltaTime = 0;

	public void Set(float newend)
	{
		Delta = (newend - End) / (Time.time - EndTime);
		EndTime = Time.time;

		End = newend;
	}

	public float Update(float dt)
	{
		return Delta * dt;
	}

	public void Reset()
	{
		Delta = 0;
	}
}
