/*
 * Categories form a tree that mirrors the transform hierarchy. Initialize collects child
 * categories recursively, and callers set local volume and mute, pause and stop flags.
 * UpdateAsMaster, called on the root, pushes these down, so each category's final volume is the
 * product along its path and its flags are the union. Audio events read only the final values, so
 * local changes apply after the next UpdateAsMaster.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class AudioEventCategoryState
{
	[System.Flags]
	public enum EAttr
	{
		Mute		= 0x1,
		Pause		= 0x2,
		Stop		= 0x4
	};
	
	[HideInInspector]
	public EAttr Attr;
	
	[Range(0f,1f)]
	public float Volume = 1.0f;
}

public class AudioEventCategory : MonoBehaviour
{
	
	public void Initialize()
	{
		for( int i = 0; i < transform.childCount; ++i )
		{
			Transform t = transform.GetChild (i);
			AudioEventCategory c= t.GetComponent<AudioEventCategory>();
			if( c != null ) {
				aChildCategory.Add( c );
			}
		}
		
		for( int i = 0; i < aChildCategory.Count; ++i)
		{
			aChildCategory[i].Initialize();
		}
	}
	
	/// <summary>
	/// Example: a master at 0.5 with a child at 0.8 gives the child 0.4. A muted master mutes every
	/// descendant, whatever their own flags.
	/// </summary>
	public static void UpdateAsMaster(AudioEventCategory cat)
	{
		cat.FinalState.Volume = cat.LocalState.Volume;
		cat.FinalState.Attr = cat.LocalState.Attr;
		
		UpdateCategory( cat );
	}
	
	static private void UpdateCategory(AudioEventCategory cat)
	{
		for( int i = 0; i < cat.aChildCategory.Count; ++i ) {
			AudioEventCategory c = cat.aChildCategory[i];
			
			c.FinalState.Volume = cat.FinalState.Volume * c.LocalState.Volume;
			c.FinalState.Attr = cat.FinalState.Attr | c.LocalState.Attr;
			
			UpdateCategory( c );
		}
	}
	
	public void SetVolume( float v )
	{
		LocalState.Volume = v;
	}
	public float GetVolume()
	{
		return FinalState.Volume;
	}
	
	public void Mute( bool mute )
	{
		if( mute == true ) {
			LocalState.Attr |= AudioEventCategoryState.EAttr.Mute;
		}
		else {
			LocalState.Attr &= ~AudioEventCategoryState.EAttr.Mute;
		}
	}
	public bool IsMuted()
	{
		return (FinalState.Attr & AudioEventCategoryState.EAttr.Mute) == AudioEventCategoryState.EAttr.Mute;
	}
	
	public void Pause( bool pause )
	{
		if( pause == true ) {
			LocalState.Attr |= AudioEventCategoryState.EAttr.Pause;
		}
		else {
			LocalState.Attr &= ~AudioEventCategoryState.EAttr.Pause;
		}
	}
	public bool IsPaused()
	{
		return (FinalState.Attr & AudioEventCategoryState.EAttr.Pause) == AudioEventCategoryState.EAttr.Pause;
	}
	
	public void Stop( bool stop )
	{
		if( stop == true ) {
			LocalState.Attr |= AudioEventCategoryState.EAttr.Stop;
		}
		else {
			LocalState.Attr &= ~AudioEventCategoryState.EAttr.Stop;
		}
	}
	public bool IsStopped()
	{
		return (FinalState.Attr & AudioEventCategoryState.EAttr.Stop) == AudioEventCategoryState.EAttr.Stop;
	}
	
	/// <summary>
	/// Soft-stops only events whose category is exactly this one, not events in child categories.
	/// </summary>
	public void StopAllActive()
	{
		for( int i = 0; i < AudioManager.Instance.aActiveAudioEvent.Count; ++i ) {
			AudioEvent ae = AudioManager.Instance.aActiveAudioEvent[i];
			if( ae.RealEventData != null &&
				ae.RealEventData.Category == this	) {
				ae.Stop(false);
			}
		}
	}
	
	/// <summary>
	/// A value of 0 or less means no limit. AudioEvent raises and lowers ActiveCount in Play and in
	/// a forced Stop.
	/// </summary>
	public int MaxPlayBack;

	[HideInInspector]
	public int ActiveCount;
	
	private List<AudioEventCategory> aChildCategory = new List<AudioEventCategory>();
	
	public AudioEventCategoryState LocalState = new AudioEventCategoryState();
	private AudioEventCategoryState FinalState = new AudioEventCategoryState();
}
