/*
 * Estimates the light colour at a target position in software, from ambient light plus each
 * enabled scene light, using a shadow ray test and spot and range falloff. Initialize must fill
 * the static light list before any pass runs. The UpdateLighting coroutine spreads the per-light
 * work over frames and copies each finished sum to currentColor. UpdateComponent eases smoothColor
 * toward that colour, and OnSerializeComponent sends or receives its RGB.
 */
using UnityEngine;
using System.Collections;

public class Lighting : MonoBehaviour {
	
	public Transform				targetTransform;
	public int 						updatesPerFrame = 10;
	public LayerMask 				layerMask = 1;
	public float 					interpolationSpeed = 2.0f;

	private Color					currentColor = new Color();
	private Color					smoothColor = new Color();


	public static Light[] aLight
	{
		get;
		private set;
	}
	
	public Color GetColor() {
		return this.smoothColor;
	}

	public static void Initialize()
	{
		// A single static list shared by every instance, and it includes inactive lights.
		aLight = Resources.FindObjectsOfTypeAll (typeof(Light)) as Light[];
	}
	
	public Color GetLightingAtPointForLight(Vector3 position, Light l) {
		Color totalLight = Color.black;
		Vector3 dirToTarget;
		float distance;
		// Directional lights have no position, so the shadow ray uses a fixed length of 100.
		if(l.type == LightType.Directional) {
			dirToTarget = -l.transform.forward;
			distance = 100;
		} else {
			dirToTarget = l.transform.position - position;
			distance = dirToTarget.magnitude;
			dirToTarget.Normalize();
		}
		
		// check for shadows
		if(l.shadows != LightShadows.None && Physics.Raycast(position, dirToTarget, distance, (int) layerMask))
			return totalLight; // will be black
		
		float brightnessFactor = 1.0f;
		
		// account for spot and point
		if(l.type != LightType.Directional) {
			if(l.type == LightType.Spot) {
				// beyond the angle?
				float thetaCos = Mathf.Cos(l.spotAngle * 0.5f * Mathf.Deg2Rad);
				float epsilon = 1.0f - thetaCos;
				float dot = Vector3.Dot(l.transform.forward, -dirToTarget) - thetaCos;
				float intensity = 1.0f - Mathf.Clamp(dot / epsilon, 0.0f, 1.0f);
				brightnessFactor *= 1.0f - intensity*intensity; // less around the edges
			}
			
			// For distance 5 and range 10 this is 1 - 0.25 = 0.75, and at or past the range it is
			// 0.
			float range = Mathf.Min(1.0f, distance / l.range);
			brightnessFactor *= 1.0f - range*range;
		}
		
		totalLight += l.color * l.intensity * brightnessFactor;
		
		return totalLight;
	}
	
	public Color GetLightingAtPointForLights(Vector3 position) {
		// lights bring inefficiency, so we do much of our own lighting instead
		Color totalLight = RenderSettings.ambientLight;
		
		if(aLight!=null) {
			for(int i=0;i<aLight.Length;i++) {
				Light l = aLight[i];
				
				if(!l.enabled )
					continue;
				
				totalLight += GetLightingAtPointForLight(position,l);
			}
		}
		
		totalLight.a = 1.0f;
		
		return totalLight;
	}

	
	public IEnumerator UpdateLighting() {
		
		Color color = Color.black;
		
		// Starting past any light count makes the first frame begin a new pass at once, so
		// currentColor stays black until one full pass ends.
		int index = 10000;
		while(true) {
			int updated = 0;
			if(index >= aLight.Length) {
				this.currentColor = color;
				color = RenderSettings.ambientLight;
				index = 0;
			}
			
			// Only enabled lights use the per-frame budget, and null or disabled ones are skipped
			// for free.
			while(updated < this.updatesPerFrame && index < aLight.Length) {
				Light l = aLight[index];
				
				if (l != null && l.enabled) {
					color += GetLightingAtPointForLight(targetTransform.position,l);
					updated++;
				}


				index++;
			}
			
			yield return null;
		}
	}

	public void InitializeComponent()
	{

	}

	public void StartComponent()
	{
		base.StopCoroutine ("UpdateLighting");
		base.StartCoroutine ("UpdateLighting");
	}

	public void StopComponent()
	{
		base.StopCoroutine ("UpdateLighting");
	}

	public void UpdateComponent()
	{
		// For a deltaTime of 0.02 and a speed of 2, each frame closes 4% of the gap.
		smoothColor = Color.Lerp(smoothColor, this.currentColor, Mathf.Min(1.0f, Time.deltaTime*this.interpolationSpeed));
	}
	
	public void OnSerializeComponent(BitStream stream, NetworkMessageInfo info)
	{
		float r = smoothColor.r;
		float g = smoothColor.g;
		float b = smoothColor.b;
		stream.Serialize (ref r);
		stream.Serialize (ref g);
		stream.Serialize (ref b);
		// Alpha is not sent, so a received colour gets alpha 1.
		if (stream.isReading) {
			smoothColor = new Color (r, g, b);
		}
	}

}
