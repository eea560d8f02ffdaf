/*
 * Plays the audio event when a listed scene index loads, and stops it after any other load.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainThemeManager : MonoBehaviour
{
	public List<int> worksOnScenes;
	public AudioEvent audioEvent;

	void OnLevelWasLoaded(int nb)
	{
		if (worksOnScenes != null && audioEvent != null)
		{
			if (worksOnScenes.Contains(nb))
			{
				audioEvent.Play();
			}
			else
			{
				audioEvent.Stop(false);
			}
		}
	}
}
