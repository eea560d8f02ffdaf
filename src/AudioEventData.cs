using UnityEngine;

[System.Serializable]
public class AudioEventDataSoundDefinition
{
	public AudioEventDataSoundDefinition()
	{
		// The constructor repeats the field defaults so instances made in code get the same
		// values.
		Probability = 100f;
		Volume = 1.0f;
	}
	
	public AudioClip AudioClipDef;
	[Range(0f, 100f)]
	public float Probability = 100f;
	[Range(0f, 1f)]
	public float Volume = 1f;
}

[System.Serializable]
public class AudioEventDataFade
{
	[Range(0f, 10f)]
	public float FadeInTime;
	/// <summary>
	/// Curves are read at 0 to 1 across the fade time, default linear in and out.
	/// </summary>
	public AnimationCurve FadeInCurve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));

	[Range(0f, 10f)]
	public float FadeOutTime;
	public AnimationCurve FadeOutCurve = new AnimationCurve(new Keyframe(0f, 1f), new Keyframe(1f, 0f));
}

[System.Serializable]
public class AudioEventDataOcclusion
{
	/// <summary>
	/// Curves take the raw hit count as input: 0 hits gives 44000 Hz and full volume, 10 gives 5000
	/// Hz and silence.
	/// </summary>
	public AnimationCurve LowPassFreqCurve = new AnimationCurve(new Keyframe(0.0f, 44000f), new Keyframe(10.0f, 5000.0f));
	[Range(0.1f, 100f)]
	public float LowPassFreqBlendSpeed = 10.0f;

	public AnimationCurve VolumeDrop = new AnimationCurve(new Keyframe(0.0f, 1f), new Keyframe(10.0f, 0f));
	[Range(0.1f, 100f)]
	public float VolumeBlendSpeed = 1.0f;
}

/* Must inherit this for audio events for interface */
public abstract class IAudioEventData : MonoBehaviour
{
	/// <summary>
	/// Implementers return the data Start uses; null leaves the event uninitialised.
	/// </summary>
	public abstract AudioEventData GetAudioEventData( params string[] keys );
}

/// <summary>
/// One sound event: the clips to pick from, how to pick them, and the volume, pitch, limit, fade
/// and occlusion settings. The AudioSource beside it holds the 3D settings events copy.
/// </summary>
[RequireComponent (typeof (AudioSource))]
public class AudioEventData : IAudioEventData
{
	public enum EPlaybackMode
	{
		ModeRandom,
		ModeRandomNoRepeat,
		ModeSequential,
		ModeProbability
	};

	/// <summary>
	/// Null falls back to the master category when an event is initialised.
	/// </summary>
	public AudioEventCategory Category;

	public EPlaybackMode PlaybackMode = EPlaybackMode.ModeRandom;
	public AudioEventDataSoundDefinition[] SoundDefinitions = new AudioEventDataSoundDefinition[0];

	/// <summary>
	/// Each play picks a volume and pitch between these limits.
	/// </summary>
	[Range(0f, 1f)]
	public float InitVolumeMin = 1f;
	[Range(0f, 1f)]
	public float InitVolumeMax = 1f;
	[Range(-3f, 3f)]
	public float InitPitchMin = 1f;
	[Range(-3f, 3f)]
	public float InitPitchMax = 1f;

	/// <summary>
	/// Any clock but the unscaled system one also scales the pitch by that clock's time scale.
	/// </summary>
	public AdvancedTime.TimeType TimerType = AdvancedTime.TimeType.ttSystem;

	/// <summary>
	/// Most events of this name playing at once; 0 or less means no limit.
	/// </summary>
	public int MaxPlayBack = 0;

	public bool BypassEffects;
	public bool BypassListenerEffects;
	public bool BypassReverbZones;

	public AudioEventDataFade FadeInOut = new AudioEventDataFade();
	public AudioEventDataOcclusion Occlusion = new AudioEventDataOcclusion();

	/// <summary>
	/// Events sharing this name share one play count, so it is the object's name.
	/// </summary>
	public string EventDataName
	{
		get { return name; }
	}

	/// <summary>
	/// A single event is its own data, whatever the keys.
	/// </summary>
	public override AudioEventData GetAudioEventData( params string[] keys )
	{
		return this;
	}
}
