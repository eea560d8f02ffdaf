/*
 * Turns on every listed object at Start; Activate is public so it can be called again later.
 */
using UnityEngine;
using System.Collections.Generic;

public class GenericActivateOnStart : MonoBehaviour {

	public List<GameObject> activateOnStart;
	
	public void Activate()
	{
		foreach(GameObject g in activateOnStart)
		{			
			g.SetActive(true);
		}
	}
	
	void Start()
	{
		Activate();
	}
	
	void Update()
	{}
}
