/*
 * Controls music and sound mute through the SFX, Voice and Music categories. Static calls forward
 * to the singleton instance only when one exists. One music event is tracked at a time. The mute
 * setters also write the active profile's gameOptions, and the muteSFX and muteMusic getters read
 * the same fields, so the choices live in the profile.
 */
using UnityEngine;

public class MonsterAudioManager : Singleton<MonsterAudioManager> {		
	public AudioEventCategory SFX;
	public AudioEventCategory Voice;
	public AudioEventCategory Music;
	public AudioEvent currentMusic;

	public AudioEventCategory Master
	{
		get
		{
			// Returns null when no AudioManager instance exists.
			return AudioManager.Instance != null ? AudioManager.Instance.MasterCategory : null;
		}
	}
			
	public static bool muteSFX
	{
		get
		{
			return Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.muteSFX;
		}
	}
		
	public static bool muteMusic
	{
		get
		{
			return Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.muteMusic;
		}
	}
	
	public static void PlayMusic(AudioEvent ae, bool restart)
	{	
		if(Singleton<MonsterAudioManager>.Instance)
		{
			 Singleton<MonsterAudioManager>.Instance._PlayMusic(ae, restart);
		}
	}
		
	public static void StopMusic()
	{	
		if(Singleton<MonsterAudioManager>.Instance)
		{
			Singleton<MonsterAudioManager>.Instance._StopMusic();
		}
	}
	
	void _StopMusic()
	{	
		
		if(currentMusic)
		{
			currentMusic.Stop(true);
		}
			
	}
	
	void _PlayMusic(AudioEvent ae, bool restart)
	{
		// The current track keeps playing only when the same event is requested without restart.
		// Play is still called on it in that case.
		if (currentMusic != null)
		{
			if (currentMusic != ae || restart)
			{
				currentMusic.Stop(true);
			}
		}
		
		// A null event stops the old track and clears currentMusic.
		if(ae)
		{
			ae.Play();
		}
		
		currentMusic = ae;
	
	}
	

	public static void MuteSFX(bool mute)
	{
		if(Singleton<MonsterAudioManager>.Instance)
		{
			if(Singleton<MonsterAudioManager>.Instance.SFX)
			{
				Singleton<MonsterAudioManager>.Instance.SFX.Mute(mute);
			}
			
			if(Singleton<MonsterAudioManager>.Instance.Voice)
			{
				Singleton<MonsterAudioManager>.Instance.Voice.Mute(mute);
			}
		}
					
		// The NGUI global mute follows the SFX setting, so UI sounds are silenced along with SFX
		// and Voice.
		NGUITools.globalMute = mute;

		// The profile is written even when no MonsterAudioManager instance exists.
		Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.muteSFX = mute;
	}
	
	public static void MuteMUSIC(bool mute)
	{
		if(Singleton<MonsterAudioManager>.Instance && Singleton<MonsterAudioManager>.Instance.Music)
		{	
 			Singleton<MonsterAudioManager>.Instance.Music.Mute(mute);
		}
		
		Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.muteMusic = mute;
	}

}
