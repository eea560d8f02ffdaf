using UnityEngine;

/// <summary>
/// Plays a shake animation; the manager reads this object's local pose as the offset.
/// </summary>
public class MonsterCameraShakeScript : MonoBehaviour
{
	public Animator anim;
	
	MonsterAnimator.AnimatorParam pStart = new MonsterAnimator.AnimatorParam("Start");
	
	/// <summary>
	/// Fires the Start trigger each call, restarting the shake.
	/// </summary>
	public void Activate()
	{
		anim.SetTrigger(pStart.id);
	}
	
	// Use this for initialization
	void Start () {
		if (anim == null) {
			anim = GetComponent<Animator>();		
		}
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
