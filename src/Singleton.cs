/*
 * The first instance to wake becomes Instance, and any later one destroys its own GameObject.
 * SetPersistent keeps the object alive across level loads.
 */
using UnityEngine;

//should only be attached to one gameobject
public class Singleton<T> : MonoBehaviour where T:MonoBehaviour
{
	static T _instance = null;
	public static T Instance
	{
		get
		{
			return _instance;
		}
	}
	
	public virtual void Awake()
	{
		if(_instance != null)
		{
			DestroyImmediate(gameObject);
			return;
		}
		
		_instance = this as T;
	}

	public void SetPersistent()
	{
		DontDestroyOnLoad (this.gameObject);
	}
}
