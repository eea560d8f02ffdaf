using UnityEngine;

/// <summary>
/// Blurs the menu camera while this object is enabled and turns the blur off when it is disabled.
/// </summary>
public class BackgroundCollisionDenyElement : MonoBehaviour {
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void OnEnable(){
		Singleton<GameManager>.Instance.SwitchBlurMenuCamera( true );
	}
	
	public void OnDisable(){
		Singleton<GameManager>.Instance.SwitchBlurMenuCamera( false );
	}
}
