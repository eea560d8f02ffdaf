using UnityEngine;

/// <summary>
/// Holds no logic: the Start and Update bodies are empty.
/// </summary>
public class MonsterMenuMechanicActivateButton : MonoBehaviour 
{
	


	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
