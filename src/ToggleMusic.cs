/*
 * Ties a ToggleButton to music muting: On unmutes and Off mutes through MonsterAudioManager.
 * OnEnable copies the current mute setting into state before the base class runs, so the button
 * shows the real setting.
 */
using UnityEngine;

/// <summary>
/// Toggle music.
/// </summary>
public class ToggleMusic : ToggleButton
{
    public override void On() 
    {
        base.On();
        MonsterAudioManager.MuteMUSIC(false);
    }
    
    public override void Off() 
    {
        base.Off();
        MonsterAudioManager.MuteMUSIC(true);
    }

    public override void OnEnable()
    {
        state = !MonsterAudioManager.muteMusic;
        base.OnEnable();
    }
}
