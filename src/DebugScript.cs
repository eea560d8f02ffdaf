using UnityEngine;
using Newtonsoft.Json;


/// <summary>
/// Empty component with no behaviour.
/// </summary>
public class DebugScript : MonoBehaviour
{
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
