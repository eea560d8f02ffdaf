/*
 * Plays the visual feedback of one obstacle indicator: each state change runs a group of tweens
 * and spawns a one-shot particle effect as a child at its origin. A looping hold effect runs from
 * ActivateHold until Fail or Deactivate stops it.
 */
using UnityEngine;

public class ObstacleIndicatorElementScript : MonoBehaviour {
	
	////////////////////////////////////
	
	public GameObject areaLink = null;
	
	/// <summary>
	/// Each tween array must be assigned, because ActivateTweenGroup reads its Length.
	/// </summary>
	public UITweener[] activateTweens = null;
	
	public UITweener[] deactivateTweens = null;
	
	public UITweener[] failTweens = null;
	
	public GameObject activateParticle = null;
	
	public GameObject deactivateParticle = null;
	
	public GameObject failParticle = null;
	
	public GameObject holdParticle = null;
	
	[HideInInspector]
	public GameObject activeHoldParticle = null;
	
	////////////////////////////////////
	
	private void ActivateTweenGroup(UITweener[] tweenarr) {
		for (int i = 0; i < tweenarr.Length; i++) {
			UITweener tween = tweenarr[i];
			// Starting from the current value lets a state change take over smoothly from a tween
			// still playing.
			tween.SetStartToCurrentValue();
			tween.PlayForward();
		}
	}
	
	private GameObject CreateParticle(GameObject go) {
		GameObject particle = (GameObject)Instantiate(go);
		particle.transform.parent = transform;
		particle.transform.localPosition = Vector3.zero;
		return particle;
	}
	
	private void StopLoopingParticle(GameObject go) {
		if (go) {
			// The hold particle is stopped, not destroyed, and activeHoldParticle keeps pointing
			// to it.
			go.particleSystem.Stop();
		}
	}
	
	////////////////////////////////////

	public void Activate() {
		ActivateTweenGroup(activateTweens);

        if (activateParticle)
        {
            CreateParticle(activateParticle);
        }
	}
	
	public void ActivateHold() {
		if (holdParticle) {
			activeHoldParticle = CreateParticle(holdParticle);
		}
	}
	
	public void Fail() {
		StopLoopingParticle(activeHoldParticle);
		ActivateTweenGroup(failTweens);

        if (failParticle)
        {
            CreateParticle(failParticle);
        }
	}
	
	public void Deactivate() {
		StopLoopingParticle(activeHoldParticle);
		ActivateTweenGroup(deactivateTweens);

        if (deactivateParticle)
        {
            CreateParticle(deactivateParticle);
        }
	}
	
	private void Start () {
	}
	
	private void Update () {
		
	}
}
