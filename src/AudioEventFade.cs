/*
 * Computes the fade volume for one event. StartFadeIn or StartFadeOut picks a curve, and Update,
 * given the seconds since the fade began, evaluates it until that time passes the fade length.
 */
using UnityEngine;

public class AudioEventFade
{
	public void Initialize(AudioEventDataFade datafade)
	{
		FadeVolume = 1.0f;
		FadeMode = EMode.FadeNone;
		FadeData = datafade;
	}

	public void StartFadeIn()
	{
		if(FadeData.FadeInTime > 0.0f)
		{
			FadeMode = EMode.FadeIn;
		}
	}

	public void StartFadeOut()
	{
		if(FadeData.FadeOutTime > 0.0f)
		{
			FadeMode = EMode.FadeOut;
		}
	}

	public bool IsFading()
	{
		return FadeMode != EMode.FadeNone;
	}

	public float GetFadeVolume()
	{
		return FadeVolume;
	}

	/// <summary>
	/// Example: a FadeInTime of 2 at time 0.5 evaluates the curve at 0.25, which is 0.25 on the
	/// default line. Outside a fade the volume is 1.
	/// </summary>
	public void Update(float time)
	{
		FadeVolume = 1.0f;

		switch(FadeMode)
		{
		case EMode.FadeIn:
			float timeIn = Mathf.Clamp(time / FadeData.FadeInTime, 0.0f, 1.0f);
			FadeVolume = FadeData.FadeInCurve.Evaluate(timeIn);
			if(time > FadeData.FadeInTime)
				FadeMode = EMode.FadeNone;
			break;
		case EMode.FadeOut:
			float timeOut = Mathf.Clamp(time / FadeData.FadeOutTime, 0.0f, 1.0f);
			FadeVolume = FadeData.FadeOutCurve.Evaluate(timeOut);
			if(time > FadeData.FadeOutTime)
				FadeMode = EMode.FadeNone;
			break;
		}
	}

	private enum EMode
	{
		FadeNone,
		FadeIn,
		FadeOut
	}

	private float FadeVolume;
	private EMode FadeMode;

	private AudioEventDataFade FadeData;
}
