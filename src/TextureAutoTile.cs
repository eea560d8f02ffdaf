using UnityEngine;

public class TextureAutoTile : MonoBehaviour {

	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		Transform parent = this.transform.parent;
		// Repeats the texture vertically by the parent's y scale, so a scale of 3 tiles it three
		// times. Requires a parent. Reading .material gives this renderer its own material
		// instance.
		this.gameObject.GetComponent<Renderer>().material.SetTextureScale("_MainTex",new Vector2(1.0f,parent.localScale.y));
	}
}
