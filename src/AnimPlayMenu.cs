using UnityEngine;

/// <summary>
/// Only holds an Animator reference and has no behaviour of its own.
/// </summary>
public class AnimPlayMenu : MonoBehaviour {

	public Animator animator;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update()
	{
	}

}
