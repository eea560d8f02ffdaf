using UnityEngine;

public class AutoDestroyParticle : MonoBehaviour 
{
	// Use this for initialization
	void Start () {	
	
	}
	
	// Update is called once per frame
	void Update () 
	{	
		// The object is removed once its particle system has no live particles left.
		if (!particleSystem.IsAlive())
		{
			Destroy (gameObject);
		}
	}
}
