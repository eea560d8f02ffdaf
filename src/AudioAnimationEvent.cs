/*
 * PlaySound reads an IAudioEventData component from the passed GameObject and plays its audio
 * event at this object's transform. A null object or a missing component is ignored.
 */
using UnityEngine;

public class AudioAnimationEvent : MonoBehaviour
{
	private void PlaySound(GameObject go)
	{
		if (go)
		{
			IAudioEventData audioEventData = go.GetComponent<IAudioEventData>();
			if (audioEventData)
			{
				AudioManager.PlayAudioEvent(audioEventData.GetAudioEventData(), base.gameObject.transform);
			}
		}
	}
}
