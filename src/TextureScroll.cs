using UnityEngine;

//<summary>
// Scrolls the main texture UV based on the specified speed.
// This script requires an attached mesh renderer component
// to function. Attach it to a game object along with
// a mesh renderer and you're good to go!
//</summary>
[RequireComponent (typeof(MeshRenderer))]
public class TextureScroll : MonoBehaviour {	
	// Horizontal scroll speed in UV (0-1) units per second
	[Tooltip("Horizontal scroll speed in UV (0-1) units per second")]
	public float m_ScrollSpeedU = 0.0f;
	
	// Vertical scroll speed in UV (0-1) units per second
	[Tooltip("Vertical scroll speed in UV (0-1) units per second")]
	public float m_ScrollSpeedV = 0.0f;

	// Use shared material or instanced
	[Tooltip("If true, all instances of the assigned material will scroll. This is cheaper if you don't need different scroll speeds!")]
	public bool m_UseSharedMaterial = false;
	
	// Reference to the material
	Material m_Material;
	
	int m_LastUpdateFrame = 0;

	void Start ()
	{
		// The shared material changes every renderer using it; .material gives this renderer its
		// own copy.
		m_Material = m_UseSharedMaterial ? GetComponent<MeshRenderer> ().sharedMaterial : GetComponent<MeshRenderer> ().material;

	}
	
	void OnWillRenderObject ()
	{		
		int frame = Time.frameCount;
		
		// OnWillRenderObject runs once per camera that sees the object, so this check keeps the
		// scroll to one step per frame.
		if (frame == m_LastUpdateFrame)
			return;
		
		m_LastUpdateFrame = frame;

		float dt = Time.deltaTime;		
		
		Vector2 offset = m_Material.mainTextureOffset;
		
		// Modulo 10 keeps the offset small so float precision holds; a repeating texture looks the
		// same after whole-unit jumps. Negative speeds stay within (-10, 0].
		offset.x = (offset.x + m_ScrollSpeedU * dt) % 10;
		offset.y = (offset.y + m_ScrollSpeedV * dt) % 10;
		
		m_Material.mainTextureOffset = offset;
	}
}
