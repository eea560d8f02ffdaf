using UnityEngine;

public class MonsterAnimationEvent : MonoBehaviour
{
    public MonsterMain monster;
    public AudioEventCategory voiceCategory;

// This is called by an animation frame to make a sound.
//
// Why are we playing sounds in the animation instead of the other side?  The animator doesn't
// know anything about the creature it is animating (is it the one the player is playing?)
// and it would be hard to have the animator call script and have the script decide when to
// use the sound and when to not use a sound, so doing this here.
    private void PlaySound( GameObject go )
    {
        if( go )
        {
            IAudioEventData eventData = go.GetComponent<IAudioEventData>();
            if( eventData )
            {
                // Non-player racers skip sounds in the voice category. The category is fetched
                // from the manager the first time it is needed.
                if (monster && monster.controllerType != MonsterMain.ControllerType.Player)
                {
                    if (voiceCategory == null)
                    {
                        voiceCategory = Singleton<MonsterAudioManager>.Instance.Voice;
                    }

                    if (eventData.GetAudioEventData().Category == voiceCategory)
                    {
                        return;
                    }
                }

                AudioManager.PlayAudioEvent( eventData.GetAudioEventData(), gameObject.transform );
            }
        }
    }

    public void ActivateCameraShake(GameObject shakeObj)
    {
        // Only the player's racer shakes the camera.
        if(monster && monster.controllerType == MonsterMain.ControllerType.Player)
        {
            if (shakeObj)
            {
                Singleton<MonsterCameraManager>.Instance.ActivateCameraShake(shakeObj);
            }
        }
    }
}
