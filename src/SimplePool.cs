/*
 * Fixed-size pool made of root plus count-1 clones, all kept across scene loads. Pop takes from
 * the front of Free, unparents and activates the object and records it in Used, returning null
 * when Free is empty. Push returns an object to Free under this object's transform without
 * deactivating it.
 */
using UnityEngine;
using System.Collections.Generic;

public class SimplePool : MonoBehaviour
{
	public GameObject root;
	
	public int count = 8;
	
	[HideInInspector]
	public List<GameObject> Free = new List<GameObject>();
	
	[HideInInspector]
	public List<GameObject> Used = new List<GameObject>();
	
	public void Initialize()
	{
		root.SetActive(true);
		
		Free.Add(root);
		
		root.name = name;
		DontDestroyOnLoad(root);
		
		for(int i=0; i<count-1; ++i)
		{
			GameObject go = GameObject.Instantiate(root) as GameObject;
			DontDestroyOnLoad(go);
			
			go.transform.parent = root.transform.parent;
			go.name = root.name;
			
			go.SetActive(false);
			
			Free.Add(go);
		}
	}
	
	public GameObject Pop()
	{
		if (Free.Count > 0)
		{
			GameObject go = Free[0];
			Free.RemoveAt(0);
			
			go.transform.parent = null;
			go.SetActive(true);
			Used.Add(go);
			
			return go;
		}
		
		return null;
	}
	
	public void Push(GameObject go)
	{
		Used.Remove(go);
		
		Free.Add(go);
		go.transform.parent = transform;
	}
}
