/*
 * Logs an error in Awake when no GameManager exists, then disables itself in Start.
 */
using UnityEngine;

public class ImportGameManager : MonoBehaviour 
{
    public string gameManagerPath = "Assets/Scenes/GameLogic/GameManager.unity";
	public bool debugMode = true;

	void Awake()
	{
		if(Singleton<GameManager>.Instance == null)
			Debug.LogError("Import game manager before starting!");
	}
	
	void Start () 
	{
		enabled = false;
	}
	
	void Update () 
	{
	
	}
}
