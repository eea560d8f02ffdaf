using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Audio event UGUI used to play data by UGUI UnityEvent hooks.
/// </summary>
public class AudioEventUGUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
	/// <summary>
	/// Audio event data to play from.
	/// </summary>
	public IAudioEventData audioEventData;

	/// <summary>
	/// The trigger used for playing the audio. Using UGUIEventTriggers is preferred to matching triggers, so we only add one audio source.
	/// </summary>
	public EventTriggerType trigger = EventTriggerType.PointerDown;

	/// <summary>
	/// Raises the pointer down event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerDown(PointerEventData eventData)
	{
		// Only the handler matching trigger plays. All three pointer interfaces are implemented,
		// so one press makes one sound instead of three.
		if (trigger == EventTriggerType.PointerDown && audioEventData)
		{
			AudioManager.PlayAudioEvent(audioEventData.GetAudioEventData(), gameObject.transform);
		}
	}

	/// <summary>
	/// Raises the pointer up event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerUp(PointerEventData eventData)
	{
		if (trigger == EventTriggerType.PointerUp && audioEventData)
		{
			AudioManager.PlayAudioEvent(audioEventData.GetAudioEventData(), gameObject.transform);
		}
	}

	/// <summary>
	/// Raises the pointer click event.
	/// </summary>
	/// <param name="eventData">Event data.</param>
	public void OnPointerClick(PointerEventData eventData)
	{
		// A click arrives only when the pointer is released over the same object it was pressed
		// on. A press released elsewhere makes no sound.
		if(trigger == EventTriggerType.PointerClick && audioEventData)
		{
			AudioManager.PlayAudioEvent(audioEventData.GetAudioEventData(), gameObject.transform);
		}
	}
}
