/*
 * Sets the renderer's material render queue to the shader's queue plus offset, once at Start.
 */
using UnityEngine;

[AddComponentMenu("BriviVik/RenderSortOffset")]
[RequireComponent (typeof (Renderer))]
public class RenderSortOffset : MonoBehaviour {
	public int offset;	
	void Start () {
		GetComponent<Renderer>().material.renderQueue = GetComponent<Renderer>().material.shader.renderQueue + offset;
	}
	
	public void OnDestroy()
	{
	}
}
