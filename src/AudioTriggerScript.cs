/*
 * Plays the assigned audio event whenever any collider enters this object's trigger, without
 * checking what entered.
 */
using UnityEngine;

public class AudioTriggerScript : MonoBehaviour
{
	public AudioEvent audioEvent;

	private void OnTriggerEnter(Collider other)
	{
		if (audioEvent != null)
		{
			audioEvent.Play();
		}
	}

	private void Start()
	{
	}

	private void Update()
	{
	}
}
