/*
 * Same pattern as the music toggle, but it drives the sound-effect mute through
 * MonsterAudioManager.MuteSFX and reads muteSFX on enable.
 */
using UnityEngine;

/// <summary>
/// Toggle sounds.
/// </summary>
public class ToggleSounds : ToggleButton
{
    public override void On() 
    {
        base.On();
        MonsterAudioManager.MuteSFX(false);
    }
    
    public override void Off() 
    {
        base.Off();
        MonsterAudioManager.MuteSFX(true);
    }

    public override void OnEnable()
    {
        state = !MonsterAudioManager.muteSFX;
        base.OnEnable();
    }
}
