using UnityEngine;

/// <summary>
/// One shot player uses the supplied Data for the audio event to play, then passes it to the AudioManager to play from.
/// </summary>
public class AudioEventOneShotPlayer : MonoBehaviour
{

	public IAudioEventData audioEventData;

	public void Play()
	{
		// Without data this does nothing. The sound is placed at this object's transform.
		if(audioEventData != null)
		{
			AudioManager.PlayAudioEvent(audioEventData.GetAudioEventData(), gameObject.transform);
		}
	}
}
