/*
 * Plays the configured audio event at this object's transform whenever it is enabled, either at
 * once or after m_Delay seconds.
 */
using UnityEngine;

/// <summary>
/// Plays One Shot on Enable
/// 
/// </summary>
public class AudioEventOnEnablePlayer : MonoBehaviour
{

	public IAudioEventData audioEventData;
	public float m_Delay;

	private void OnEnable()
	{
		if (m_Delay == 0.0f)
		{
			Play();
		}
		else
		{
			// Invoke finds Play by its name string, so renaming Play stops the delayed path.
			Invoke("Play", m_Delay);
		}
	}

	private void Play()
	{
		if (audioEventData != null)
		{
			AudioManager.PlayAudioEvent(audioEventData.GetAudioEventData(), transform);
		}
	}
}
