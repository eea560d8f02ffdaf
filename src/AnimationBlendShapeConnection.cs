using UnityEngine;

/*
 * ANIMATION <-> BLENDSHAPE CONNECTION
 * ------------------------------------
 * Connects an animated 3d joint to a meshes blendshape animation.
 * 
 * Given:
 * 		Mesh							Main character mesh
 * 		BlendShape_Name					a blendShape with the same name as the joint
 * 		Joint_Name						any character joint 
 * 		Joint_transform.localPosition	translation
 * 
 * 	Setup:
 * 		Add objects to attach the rig to.
 * 		Assign a mesh and a skeleton
 * 
 * 	You need a skeleton and a mesh with a blendshape that match the skeleton
 * 
 * 	Example:
 * 		blendShape_double_chin
 * 		joint: double_chin
 */
[System.Serializable]
public class AnimationBlendShapeConnection  {

	//--- Private members
	private GameObject targetSkeleton;
	
	// Skeleton settings for the given mesh e.g. object with name + ":Root"
	
	//--- Public members
	public BlendShapeConnection[] blendShapeConnectionArray;
	public SkinnedMeshRenderer targetMesh;
	
	/* Reverse from int to parameter
	 */
	public Vector3 parameter = new Vector3(0.0f, 1.0f, 0.0f);
	
	//---- Private methods
	
	private Transform FindJoint( GameObject go, string jn ) {
		
		// The root is searched under the mesh, not under go; only the joint lookup uses go.
		Transform root = Utility.FindChild(targetMesh.transform, ":Root", true);
		string nameSpace = string.Empty;

		if (root == null){
			return null;
		}
		
		// A root name with no colon gives IndexOf -1 and Substring throws, so the root must carry
		// a namespace prefix.
		nameSpace = root.name.Substring( 0, root.name.IndexOf(":") ); 
		
		string joinName;
		
		if ( nameSpace.Length > 0) {
			joinName = nameSpace + ":" + jn;
		}
		else {
			joinName = jn;	
		}
		
		return Utility.FindChild(go.transform, joinName);
	}
	
	
	
	/* Connect blendshapes to objects based on name (and optionally namespace)
	 */
	private void ConnectBlendShapes()
	{
		
		if (blendShapeConnectionArray == null || targetMesh == null) {
			return;
		}

		// Find Root control to get Namespace
		Transform root = Utility.FindChild(targetSkeleton.transform, ":Root", true);
		string nameSpace = string.Empty;
		
		// Match names	
		if (root) 
		{
			// Same rule as in FindJoint: a found root without a colon makes Substring throw.
			nameSpace = root.name.Substring( 0, root.name.IndexOf(":") );
		}
		
		for (int i = 0; i < blendShapeConnectionArray.Length; ++i) 
		{
			
			BlendShapeConnection c = blendShapeConnectionArray[i];
			
			// Try to find target if no transform is connected
			if (c.jointObjectTransform == null && c.targetJointName.Length > 0 ) 
			{
				
				string jointName;
				
				if (nameSpace.Length > 0 ) 
				{
					jointName = nameSpace + ":" + c.targetJointName;
				}
				else 
				{
					jointName = c.targetJointName;	
				}
				
				// Match on namespace vs names connection here
				c.jointObjectTransform = Utility.FindChild( targetSkeleton.transform, jointName );				
				
			}
			
			// Connections with no joint keep their old bsIndex and are skipped again each update,
			// since the joint is still null.
			if (c.jointObjectTransform == null) 
			{
				continue;
			}
			
			if (targetMesh.sharedMesh != null)
			{
				
				// Find blendshape
				c.bsIndex = targetMesh.sharedMesh.GetBlendShapeIndex(c.targetBlendShapeName);
				
			}
			else
			{
				c.bsIndex = -1;
			}
		}
		
	}
	
	/* Updates blendshapes weights on the given mesh
	 */
	public void UpdateBlendShapeConnections()
	{
	
		if (blendShapeConnectionArray == null || targetMesh == null) {
			return;
		}

		for (int i = 0; i < blendShapeConnectionArray.Length; ++i) 
		{
			
			BlendShapeConnection c = blendShapeConnectionArray[i];

			if (c.jointObjectTransform) 
			{
				 
				if (c.bsIndex > -1) 
				{
															
					float f = 0.0f;
				
					// The axis comes from the first component above 0.99, checked x, then y, then
					// z, so (1,1,0) reads x.
					if (parameter.x > 0.99f) {
						f = c.jointObjectTransform.localPosition.x; 
					} 
					else if(parameter.y > 0.99f ){
						f = c.jointObjectTransform.localPosition.y; 
					} else {
						f = c.jointObjectTransform.localPosition.z; 
					}
					
					// The magnitude scales the value and Abs drops the sign: with parameter
					// (0,2,0) and localPosition.y -0.3 the weight is 0.6.
					f = Mathf.Abs( f * parameter.magnitude);
					
					c.lastValue = f;
					
					targetMesh.SetBlendShapeWeight(c.bsIndex, f);
										
				}
				
			} 
		}
	}
		
	/* Initializes the connections
	 */
	public void Initialize (SkinnedMeshRenderer mesh, GameObject skeleton) 
	{
		
		targetMesh = mesh;
		targetSkeleton = skeleton;
		
		// Initialize needs a non-null skeleton whenever the array and mesh are set, because the
		// root lookup dereferences it.
		ConnectBlendShapes();

	}
	
    [System.Serializable]
	/* Internal structure used to define connections
	 */
	public class BlendShapeConnection 
	{
	
		//--- Public members
	
		public string targetJointName = string.Empty;
	
		public Transform jointObjectTransform;
	
		public string targetBlendShapeName = string.Empty;
		public int bsIndex = -1; //Runtime : Index from blendshape array
	
		public float lastValue;
	
	}
	
}
