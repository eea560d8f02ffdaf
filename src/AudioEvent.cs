/*
 * Plays one sound event on this object's AudioSource. Initialize binds it to an AudioEventData,
 * copies that object's 3D settings and joins a play count shared by every event of the same name.
 * Play picks a clip, checks the event and category limits, and registers the event in the
 * manager's active list. Update runs each frame: it combines the category's mute, pause and stop
 * state with the caller's own requests, then sets the source volume as the product of the user,
 * random, category, occlusion and fade factors. Stop either ends playback at once or starts a
 * fade-out that Update finishes.
 */
using UnityEngine;
using System.Collections.Generic;


[RequireComponent (typeof (AudioSource))]
[RequireComponent (typeof (AudioLowPassFilter))]
public class AudioEvent : MonoBehaviour
{

	[System.Flags]
	public enum EState
	{
		Playing		= 0x1,
		Paused		= 0x2,
		Stopping 	= 0x4,
		Muted 		= 0x8
	};
	/// <summary>
	/// Requests are kept apart for the caller (UserState) and the category (CategoryState), so
	/// either one can hold the event paused or muted without undoing the other.
	/// </summary>
	[System.Flags]
	public enum EWishState
	{
		Pause		= 0x1,
		Mute		= 0x2,
		Stop		= 0x4
	};
	[System.Flags]
	public enum EAttr
	{
		AutoDelete	= 0x1,
	};
	
	/// <summary>
	/// Resolves EventData with no keys; when either it or its result is null, the event stays
	/// uninitialised and Update returns at once.
	/// </summary>
	private void Start()
	{
		if( EventData == null ) {
			return;
		}
		
		AudioEventData AED = EventData.GetAudioEventData();
        if (AED == null )
            return;
		Initialize( AED, 0, null );
		if (PlayOnAwake)
			Play();
	}
	
	public void Clear()
	{
		CategoryState = 0;
		UserState = 0;
		
		AudioDefIndex = 0;
		aAudioDefIndex.Clear();
	}
	public void OnFinalize()
	{
		Volume = 1.0f;
		Pitch = 1.0f;
		
		AudioEventFadeTimer = 0.0f;
		
		Clear();
	}
	public void OnDestroy()
	{
		Stop( true );
	}
	
	/// <summary>
	/// Null data is ignored. The optional transform is followed in FixedUpdate. A null category is
	/// replaced by the master category, and Update relies on this because it reads Category every
	/// frame.
	/// </summary>
	public void Initialize(AudioEventData eventdata, EAttr attr, Transform t)
	{

		if( eventdata == null ) {
			return;
		}
		Clear();
		
		AudioSrc = transform.GetComponent<AudioSource>();
		
		if( t != null ) {
			TransformAttach = t;
		}
		
		RealEventData = eventdata;
		
		if( RealEventData.Category == null ) {
			RealEventData.Category = AudioManager.Instance.MasterCategory;
		}
		
		// The manager keeps one AudioEventInfo per event name, so every event with this name
		// counts against the same MaxPlayBack.
		if( AudioManager.Instance.InfoDictionary.ContainsKey(RealEventData.EventDataName) == false )
		{
			RuntimeInfo = new AudioEventInfo();
			AudioManager.Instance.InfoDictionary.Add( RealEventData.EventDataName, RuntimeInfo );
		}
		else
		{
			RuntimeInfo = AudioManager.Instance.InfoDictionary[ RealEventData.EventDataName ];
		}
		
		AudioSrc.dopplerLevel = ((AudioSource)RealEventData.GetComponent<AudioSource>()).dopplerLevel;
		AudioSrc.maxDistance = ((AudioSource)RealEventData.GetComponent<AudioSource>()).maxDistance;
		AudioSrc.minDistance = ((AudioSource)RealEventData.GetComponent<AudioSource>()).minDistance;
		AudioSrc.rolloffMode = ((AudioSource)RealEventData.GetComponent<AudioSource>()).rolloffMode;
		AudioSrc.pan = RealEventData.audio.pan;
		AudioSrc.panLevel = RealEventData.audio.panLevel;
		AudioSrc.spread = ((AudioSource)RealEventData.GetComponent<AudioSource>()).spread;
		
		AudioSrc.bypassEffects = RealEventData.BypassEffects;
		AudioSrc.bypassListenerEffects = RealEventData.BypassListenerEffects;
		AudioSrc.bypassReverbZones = RealEventData.BypassReverbZones;
							
		Occlusion.Initialize(this, RealEventData.Occlusion);

		Fade.Initialize(RealEventData.FadeInOut);
	}

	/// <summary>
	/// The occlusion factor is the number of hits on the manager's layer mask along a ray from this
	/// event to the listener. With the default curves, 10 hits give 5000 Hz and silence. Only
	/// playing events are tested.
	/// </summary>
	public void UpdateOcclusion()
	{
		if(Occlusion.Enabled == false || AudioManager.Instance.LocalAudioListener == null)
			return;

		if( (EventState & EState.Playing) == EState.Playing )
		{
			Vector3 Vec = AudioManager.Instance.LocalAudioListener.transform.position - this.transform.position;

			RaycastHit[] rthit = Physics.RaycastAll(this.transform.position, Vec.normalized, Vec.magnitude, (int)AudioManager.Instance.OcclusionRayTestLayerMask);
			
			Occlusion.Update((float)rthit.Length);
		}
	}

	
	private void _Pause( bool pause )
	{
		if( pause ) {
			EventState |= EState.Paused;
			AudioSrc.Pause();
		}
		else {
			EventState &= ~EState.Paused;
			AudioSrc.Play();
		}
	}
	
	public void Update()
	{
		if( RealEventData == null ) {
			return;
		}
		
		
		CategoryVolume = RealEventData.Category.GetVolume();
		
		//Check category for overrides
		//----------------------------
		if( RealEventData.Category.IsMuted() ) {
			CategoryState |= EWishState.Mute;
		}
		else {
			CategoryState &= ~EWishState.Mute;
		}
		if( RealEventData.Category.IsPaused() ) {
			CategoryState |= EWishState.Pause;
		}
		else {
			CategoryState &= ~EWishState.Pause;
		}
		if( RealEventData.Category.IsStopped() ) {
			CategoryState |= EWishState.Stop;
		}
		else {
			CategoryState &= ~EWishState.Stop;
		}
		
		// A mute from either side only zeroes this frame's category volume, so the source keeps
		// playing.
		if( ((UserState & EWishState.Mute) == EWishState.Mute) ||
			((CategoryState & EWishState.Mute) == EWishState.Mute) ) {
			
			if( (EventState & EState.Muted) != EState.Muted ) {
				CategoryVolume = 0.0f;
			}
		}
		
		// The event pauses when either side asks for it, and resumes only once neither side asks,
		// so a user unpause does not override a paused category.
		if( (((UserState & EWishState.Pause) == EWishState.Pause) ||
			((CategoryState & EWishState.Pause) == EWishState.Pause)) &&
			((EventState & EState.Paused) != EState.Paused) ) {
			_Pause( true );
		}
		
		if( (((UserState & EWishState.Pause) != EWishState.Pause) &&
			((CategoryState & EWishState.Pause) != EWishState.Pause)) &&
			((EventState & EState.Paused) == EState.Paused) ) {
			_Pause( false );
		}
		
		// A stopped category cuts both playing and fading events at once, with no fade-out.
		if( ((CategoryState & EWishState.Stop) == EWishState.Stop) && 
			((EventState & (EState.Playing | EState.Stopping)) != 0) ) {
			Stop( true );
		}
		if( (EventState & EState.Playing) != EState.Playing ) { //Everything below is for playing states
			return;
		}
		
		// A finished clip releases its counts before a looping event replays, so the limits see
		// the slot as free. A paused source is not playing either, but has not finished.
		if( AudioSrc.isPlaying == false && (EventState & EState.Paused) != EState.Paused ) {
			Stop( true );
			
			if( Loop ) {
				Play();
			}
		}
		
		// The timer counts seconds since the last StartFadeIn or StartFadeOut. It advances after
		// the fade update, so the first frame after Play evaluates time 0.
		Fade.Update(AudioEventFadeTimer);
		
		// A soft stop ends here once the fade-out is over. With a fade-out time of 0 no fade
		// starts, so the event stops on the next Update.
		if( (EventState & EState.Stopping) == EState.Stopping && !Fade.IsFading() )
		{
			Stop(true);
		}
		else
		{
			AudioEventFadeTimer += Time.deltaTime;
		}

		// Example: a volume of 1, a random volume of 0.8, a category volume of 0.5, no occlusion
		// and a fade-in at 0.5 give 0.2.
		FinalVolume = Volume * InitVolume * CategoryVolume * Occlusion.GetOcclusionVolume() * Fade.GetFadeVolume();
		
		AudioSrc.volume = FinalVolume;
	
		AudioSrc.pitch = Pitch * InitPitch;
	}
	
	public void FixedUpdate()
	{
		if( TransformAttach != null )
		{
			transform.position = TransformAttach.position;
			transform.rotation = TransformAttach.rotation;
		}
	}
	
	/// <summary>
	/// A forced stop acts only on a playing event: it releases both play counts and clears every
	/// state bit. A soft stop only marks Stopping and starts the fade-out, and Update forces the
	/// stop later.
	/// </summary>
	public void Stop( bool force )
	{
		if( force )
		{
			if( (EventState & EState.Playing) == EState.Playing )
			{
				AudioSrc.Stop();
				
				RuntimeInfo.ActiveCount--;
				RealEventData.Category.ActiveCount--;
				
				EventState = 0;
				
				AudioManager.Instance.aActiveAudioEvent.Remove( this );
			}
		}
		else
		{
			EventState |= EState.Stopping;
			
			AudioEventFadeTimer = 0.0f;
			Fade.StartFadeOut();
		}
	}
	
	/// <summary>
	/// Only records the request; Update applies it on the next frame together with the category's
	/// pause.
	/// </summary>
	public void Pause( bool pause )
	{
		if( pause == true ) {
			UserState |= EWishState.Pause;
		}
		else {
			UserState &= ~EWishState.Pause;
		}
	}
	
	public void Mute( bool mute )
	{
		if( mute == true ) {
			UserState |= EWishState.Mute;
		}
		else {
			UserState &= ~EWishState.Mute;
		}
	}
	
	public void Play()
	{
		
		if (AudioManager.Instance.forceDisable)
			return;
		
		if ( Network.isServer)
			return;
		
		if( RealEventData == null ) {
			return;
		}
		
		if (! AudioSrc.enabled)
			return;
		
		// Restarting a playing event first releases its counts, so it does not count against its
		// own limits.
		if( (EventState & EState.Playing) == EState.Playing ) {
			Stop( true );
		}
		
		InitVolume = Random.Range( RealEventData.InitVolumeMin, RealEventData.InitVolumeMax );
		InitPitch = Random.Range( RealEventData.InitPitchMin, RealEventData.InitPitchMax );
		if (RealEventData.TimerType != AdvancedTime.TimeType.ttSystem)
			InitPitch = InitPitch * AdvancedTime.GetScale (RealEventData.TimerType);
		
		// A limit of 0 or less means no limit. With MaxPlayBack 2 and two events of this name
		// playing, a third Play returns silently.
		bool bEventLimit = RealEventData.MaxPlayBack > 0 ? RuntimeInfo.ActiveCount < RealEventData.MaxPlayBack : true;
		bool bCategoryLimit = RealEventData.Category.MaxPlayBack > 0 ? RealEventData.Category.ActiveCount < RealEventData.Category.MaxPlayBack : true;
		
		if( bEventLimit == false || bCategoryLimit == false ) {
			return;
		}
		
		switch( RealEventData.PlaybackMode )
		{
            case AudioEventData.EPlaybackMode.ModeRandom:
                AudioDefIndex = UnityEngine.Random.Range(0, RealEventData.SoundDefinitions.Length);
                break;
            // Indices are dealt from a shuffled list and removed as they play, so no clip repeats
            // until every clip has played.
            case AudioEventData.EPlaybackMode.ModeRandomNoRepeat:
                {
                    if (aAudioDefIndex.Count == 0)
                    {
                        for (int i = 0; i < RealEventData.SoundDefinitions.Length; ++i)
                        {
                            aAudioDefIndex.Add(i);
                        }
                        if (RealEventData.SoundDefinitions.Length > 1)
                        {
                            //Uniqe shuffle
                            int limit = RealEventData.SoundDefinitions.Length;

                            // The loop makes n counted swaps, and a swap counts only when the
                            // list's last entry differs from the clip just played. The loop can
                            // end only right after such a swap, so the first clip of a new round
                            // is never the last clip of the round before.
                            while (limit > 0)
                            {
                                int a, b, t;

                                a = UnityEngine.Random.Range(0, RealEventData.SoundDefinitions.Length);
                                b = UnityEngine.Random.Range(0, RealEventData.SoundDefinitions.Length);

                                t = aAudioDefIndex[a];
                                aAudioDefIndex[a] = aAudioDefIndex[b];
                                aAudioDefIndex[b] = t;

                                if (AudioDefIndex != aAudioDefIndex[aAudioDefIndex.Count - 1])
                                {
                                    limit--;
                                }
                            }
                        }
                    }
                    AudioDefIndex = aAudioDefIndex[aAudioDefIndex.Count - 1];
                    aAudioDefIndex.RemoveAt(aAudioDefIndex.Count - 1);
                }
                break;
            case AudioEventData.EPlaybackMode.ModeSequential:
                {
                    // The index increments before it is used, so after Clear the first play uses
                    // index 1 when there is more than one clip.
                    AudioDefIndex++;
                    if (AudioDefIndex >= RealEventData.SoundDefinitions.Length)
                        AudioDefIndex = 0;
                }
                break;
            // The total weight is scaled by a random fraction, and the weights are subtracted
            // until the result is 0 or below. Example: weights 100, 50 and 50 with a fraction of
            // 0.6 give 120; after 100 it is 20, after 50 it is -30, so index 1 plays.
            case AudioEventData.EPlaybackMode.ModeProbability:
                {
                    float fTotalProb = 0.0f;

                    for (int i = 0; i < RealEventData.SoundDefinitions.Length; ++i)
                    {
                        fTotalProb = fTotalProb + RealEventData.SoundDefinitions[i].Probability;
                    }
                    fTotalProb *= UnityEngine.Random.Range(0.0f, 1.0f);

                    for (int i = 0; i < RealEventData.SoundDefinitions.Length; ++i)
                    {
                        fTotalProb -= RealEventData.SoundDefinitions[i].Probability;
                        if (fTotalProb <= 0.0f)
                        {
                            AudioDefIndex = i;
                            break;
                        }
                    }
                }
                break;
		}

		AudioSrc.clip = RealEventData.SoundDefinitions[AudioDefIndex].AudioClipDef;
		
		// A missing clip logs and returns before any state or count changes, so the event stays
		// not playing.
		if( AudioSrc.clip == null ) {
			Debug.LogWarning( "Audio clip is null; " + RealEventData.EventDataName + "; index: " + AudioDefIndex );
			return;
		}
		
		AudioSrc.loop = Loop;
		
		AudioSrc.Play();

		// Clearing Paused and Stopping means a restart during a pause or fade-out plays normally.
		EventState |= AudioEvent.EState.Playing;
		EventState &= ~(EState.Paused | EState.Stopping);
		
		AudioEventFadeTimer = 0.0f;
		Fade.StartFadeIn();
		
		RuntimeInfo.ActiveCount++;
		RealEventData.Category.ActiveCount++;
		
		AudioManager.Instance.aActiveAudioEvent.Add( this );
		
		// Runs Update at once, so the mixed volume and pitch are applied on the same frame as
		// Play.
		if( AudioSrc.isPlaying ) {
			Update();
		}	
	}
	
	public bool IsPlaying()
	{
		if( (EventState & EState.Playing) == EState.Playing ) {
			return true;
		}
		return false;
	}
	public bool IsStopping()
	{
		if( (EventState & EState.Stopping) == EState.Stopping ) {
			return true;
		}
		return false;
	}
	
	public IAudioEventData EventData;

	[HideInInspector]
	public AudioEventData RealEventData;
	public bool PlayOnAwake;
	public bool Loop;
	
	[Range(0.0f,1.0f)]
	public float Volume = 1.0f;
	
	[Range(-3f,3f)]
	public float Pitch = 1.0f;
	
	private float AudioEventFadeTimer;
	
	AudioSource AudioSrc;
	
	
	private AudioEventFade Fade = new AudioEventFade();

	public AudioEventOcclusion Occlusion = new AudioEventOcclusion();
	
	int AudioDefIndex;
	
	/// <summary>
	/// Indices still to play in the current no-repeat round; the last entry plays next.
	/// </summary>
	List<int> aAudioDefIndex = new List<int>(8);
	
	private float FinalVolume = 1.0f;
	private float CategoryVolume = 1.0f;
	private float InitVolume = 1.0f;
	private float InitPitch = 1.0f;
	
	AudioEventInfo RuntimeInfo;
	
	private EState EventState;
	private EWishState CategoryState;
	private EWishState UserState;
	
	private Transform TransformAttach;
	
	public bool connectVolumeToAnimationCurve = false;
	public bool connectPitchToAnimationCurve = false;

}
