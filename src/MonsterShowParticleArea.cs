/*
 * Hides objectsToShow at Start and shows them when the player enters. For each shown object, an
 * auto-deleting audio event built from AudFlameBurst plays at that object's position. The override
 * never calls base, so the enter delegates are not invoked.
 */
using System.Collections.Generic;
using UnityEngine;

public class MonsterShowParticleArea : MonsterArea
{
	public List<GameObject> objectsToShow;

	public IAudioEventData AudFlameBurst;

	private void Start()
	{
		for (int i = 0; i < objectsToShow.Count; i++)
		{
			objectsToShow[i].SetActive(false);
		}
	}

	public override void OnMonsterEnterArea(MonsterMain mm)
	{
		if (mm.controllerType != MonsterMain.ControllerType.Player)
		{
			return;
		}
		for (int i = 0; i < objectsToShow.Count; i++)
		{
			objectsToShow[i].SetActive(true);
			if (AudFlameBurst != null)
			{
				AudioEvent evt = AudioManager.CreateAudioEvent(AudFlameBurst.GetAudioEventData(), AudioEvent.EAttr.AutoDelete, null);
				evt.transform.position = objectsToShow[i].transform.position;
				evt.Play();
			}
		}
	}
}
