/*
 * Holds the race's sound events and drives timed fades and pitch bends. Once activated, each curve
 * helper advances its own clock in Update, samples an AnimationCurve, and writes the result to its
 * target event's Volume or Pitch. It stops itself at the curve's last key. RaceAudio.Update passes
 * the frame delta to its four curve helpers, so they only move while that method is called.
 */
using System;
using UnityEngine;

[Serializable]
public class RaceAudio 
{
	public AudioEvent MusicSting;
	public AudioEvent MusicRaceStart;
	public AudioEvent MusicIntro;
	public AudioEvent MusicMenu;
	public AudioEvent AudCrowdCheer;
	public AudioEvent AudStuntWin;
	public AudioEvent AudCountDownOne;
	public AudioEvent AudCountDownTwo;
	public AudioEvent AudCountDownThree;
	public AudioEvent AudCountDownGo;
	public AudioEvent AudPlayerBoostActivate;
	public AudioEvent AudConsumableToggleActivate;
	public AudioEvent AudConsumableToggleDeactivate;
	public AudioEvent AudConsumableRocketJumpLoop;

	public AudioPitchCurve musicFail;
	public AudioVolumeCurve musicInAir;
	public AudioPitchCurve musicSlowMoPitchCurve;
	
	public AudioPitchCurve timeSlowDownVoicePitchCurve;
	public AudioEvent timeSlowDownVoice;

	public void Update(float dt)
	{
		musicFail.Update(dt);
		musicInAir.Update(dt);
		musicSlowMoPitchCurve.Update(dt);
		timeSlowDownVoicePitchCurve.Update(dt);
	}
}

[Serializable]
public class AudioVolumeCurve
{
	public AudioEvent target;
	/// <summary>
	/// Not serialized: stays null until ActivateFadeIn or ActivateFadeOut picks one of the two
	/// public curves.
	/// </summary>
	AnimationCurve volume;
	public AnimationCurve fadeIn;
	public AnimationCurve fadeOut;
	float time;
	bool active;

	public void Init()
	{
		active = false;
		time = 0.0f;
	}

	public void ActivateFadeIn()
	{        
		Activate();
		volume = fadeIn;
	}

	public void ActivateFadeOut()
	{
		Activate();
		volume = fadeOut;
	}

	/// <summary>
	/// Restarts the clock. With no target the helper stays inactive, so Update returns before
	/// touching target.
	/// </summary>
	void Activate()
	{
		time = 0.0f;
		if (target != null)
			active = true;
	}

	public void Deactivate()
	{
		active = false;
	}

	public void Update(float dt)
	{
		// A curve with fewer than two keys has no span to play, so it is skipped.
		if (!active || volume.keys.Length < 2)
			return;

		time += dt;
		float endTime = volume.keys[volume.keys.Length - 1].time;
		// Example: last key at 2.0, time 1.9 plus dt 0.2 gives 2.1, which is clamped to 2.0. The
		// end value is written once and the helper then stops.
		if (time >= endTime)
		{
			time = endTime;
			Deactivate();
		}

		float newValue = volume.Evaluate(time);
		target.Volume = newValue;
	}
}

[Serializable]
public class AudioPitchCurve 
{
	public AudioEvent target;
	public AnimationCurve pitch;
	float time;
	bool active;

	public void Init()
	{
		active = false;
		time = 0.0f;
	}

	/// <summary>
	/// Resets through Init, so calling it again restarts the curve from time zero.
	/// </summary>
	public void Activate()
	{
		this.Init();
		if (target != null)
			active = true;
	}

	public void Deactivate()
	{
		active = false;
	}

	public void Update(float dt)
	{
		if (!active || pitch.keys.Length < 2)
			return;

		time += dt;
		float endTime = pitch.keys[pitch.keys.Length - 1].time;
		if (time >= endTime)
		{
			time = endTime;
			Deactivate();
		}

		float newValue = pitch.Evaluate(time);
		target.Pitch = newValue;
	}
}
