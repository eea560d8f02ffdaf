/*
 * Receives animation events that pass a GameObject, looks up an IAudioEventData component on it
 * and hands its audio event data to AudioManager.PlayAudioEvent. The sound is placed either with
 * no transform or on a humanoid bone (head, hips or a foot) taken from the assigned Animator.
 * Objects without that component play nothing.
 */
using UnityEngine;

public class AnimationEvents : MonoBehaviour
{
	public GameObject parentObject;
	/// <summary>
	/// The bone handlers read their transforms from this Animator through GetBoneTransform;
	/// PlaySound does not use it.
	/// </summary>
	public Animator animator;

	/// <summary>
	/// Passes null as the transform, unlike the bone handlers.
	/// </summary>
	void PlaySound(GameObject go)
	{
		IAudioEventData audioeventdata = go.GetComponent<IAudioEventData>();
		if (audioeventdata)
			AudioManager.PlayAudioEvent(audioeventdata.GetAudioEventData(), null);
	}

	public void PlaySoundHead(GameObject go)
	{
		IAudioEventData audioeventdata = go.GetComponent<IAudioEventData>();
		if (audioeventdata)
			AudioManager.PlayAudioEvent(audioeventdata.GetAudioEventData(), animator.GetBoneTransform(HumanBodyBones.Head));
	}

	public void PlaySoundHips(GameObject go)
	{
		IAudioEventData audioeventdata = go.GetComponent<IAudioEventData>();
		if (audioeventdata)
			AudioManager.PlayAudioEvent(audioeventdata.GetAudioEventData(), animator.GetBoneTransform(HumanBodyBones.Hips));
	}

	public void PlaySoundLeftFoot(GameObject go)
	{
		IAudioEventData audioeventdata = go.GetComponent<IAudioEventData>();
		if (audioeventdata)
			AudioManager.PlayAudioEvent(audioeventdata.GetAudioEventData(), animator.GetBoneTransform(HumanBodyBones.LeftFoot));
	}

	public void PlaySoundRightFoot(GameObject go)
	{
		IAudioEventData audioeventdata = go.GetComponent<IAudioEventData>();
		if (audioeventdata)
			AudioManager.PlayAudioEvent(audioeventdata.GetAudioEventData(), animator.GetBoneTransform(HumanBodyBones.RightFoot));
	}
}
