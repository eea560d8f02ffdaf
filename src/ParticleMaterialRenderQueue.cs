using UnityEngine;

public class ParticleMaterialRenderQueue : MonoBehaviour 
{	
	private static int uiParticleRenderQueue = 4000; //Greater than UI, but below text

	
	// Use this for initialization
	void Start () 
	{	
		// Queue 3001 draws this after transparent geometry; the particle renderer is set to 4000.
		renderer.material.renderQueue = 3001; //Greater than Transparent, but below UI
		particleSystem.renderer.material.renderQueue = uiParticleRenderQueue;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
