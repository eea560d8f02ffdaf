using UnityEngine;

public class MonsterShadow : MonoBehaviour 
{	
	public float OffsetAmmount= 0.01f;
	public GameObject Target;
	
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
		// The object deactivates itself on its first Update, so Update does not run again until it
		// is re-enabled.
		gameObject.SetActive( false );
	}
}
