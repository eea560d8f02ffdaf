using UnityEngine;

/// <summary>
/// Holds only a name; no behaviour is attached.
/// </summary>
public class TutorialWindow : MonoBehaviour 
{
	public string name;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		
	}
}
