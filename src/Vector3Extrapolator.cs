/*
 * Two extrapolators turn successive Set samples into a per-second rate: a Vector3 velocity, or an
 * angle around an axis. Update returns the change for dt, either an offset vector or a rotation to
 * apply. A Set with no elapsed time since the previous one keeps the old rate.
 */
using UnityEngine;

public class Vector3LinearExtrapolator
{
	Vector3 End = Vector3.zero;

	Vector3 Delta = Vector3.zero;
	float EndTime = 0;

	float DeltaTime = 0;

	public void Set(Vector3 newend)
	{
		float elapsed = Time.time - EndTime;
		if (elapsed > 0)
			Delta = (newend - End) / elapsed;
		EndTime = Time.time;

		End = newend;
	}

	public Vector3 Update(float dt)
	{
        return Delta * dt;
    }

	public void Reset()
	{
		Delta = Vector3.zero;
	}
}

public class QuaternionLinearExtrapolator
{
	Quaternion End = Quaternion.identity;

	float DeltaAngle = 0;
	Vector3 DeltaAxis = Vector3.zero;
	float EndTime = 0;

	float DeltaTime = 0;

	public void Set(Quaternion newend)
	{
		Quaternion QDelta = Quaternion.Inverse(End) * newend;

		float a;
		Vector3 axis;
		QDelta.ToAngleAxis(out a, out axis);
		// ToAngleAxis gives 0 to 360 degrees; wrapping values above 180 takes the shorter way
		// round, so 350 becomes -10.
		if (a > 180)
			a -= 360;
		float elapsed = UnityEngine.Time.time - EndTime;
		if (elapsed > 0)
		{
			DeltaAngle = a / elapsed;
			DeltaAxis = axis;
		}

		EndTime = Time.time;

		End = newend;
	}

	public Quaternion Update(float dt)
	{
        return Quaternion.AngleAxis(DeltaAngle * dt, DeltaAxis);
    }

	public void Reset()
	{
		DeltaAngle = 0;
		DeltaAxis = Vector3.zero;
	}
}
