using UnityEngine;

public class TempBikeName : MonoBehaviour 
{
	private string bikeName = "---";
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The children are searched every frame. If no vehicle is found, the last name is kept,
		// and "---" shows until one appears.
		VehicleBaseScript vehicleScript = gameObject.GetComponentInChildren<VehicleBaseScript>();
		
		if( vehicleScript != null )
		{
			bikeName = vehicleScript.gameObject.name;
		}
	}
	
	void OnGUI()
	{
		GUI.color = Color.white;
	
		GUI.Label( new Rect( 90f, 50f, 200f, 20f ), bikeName );
	}
}
