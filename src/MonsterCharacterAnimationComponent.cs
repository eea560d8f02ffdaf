/*
 * Holds a character model's bone references, its first animator and its blend shape link, and lets
 * the animator swap to per-tier override controllers. BuildTimeInitialize fills the bones by child
 * name and the mesh and animator by component search. Start falls back to a mesh lookup before
 * initializing the blend shapes, and Update refreshes the blend shapes every frame.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterCharacterAnimationComponent: MonoBehaviour 
{ 
	public AnimationBlendShapeConnection blendShapeConnection;
	public Animator m_Animator;
	private SkinnedMeshRenderer mesh;
	
	public Transform hips;
	public Transform leftFoot;	
	public Transform rightFoot;
	public Transform head;
	public Transform leftHand;
	public Transform rightHand;
    
    //Tier related Controllers
    public List<AnimatorOverrideController> m_TierControllerList = new List<AnimatorOverrideController>();
	public void BuildTimeInitialize()
	{		
        hips = Utility.FindChild( this.transform, "Hips");
        head = Utility.FindChild( this.transform, "Head");
        leftFoot = Utility.FindChild( this.transform, "LeftFoot");
        rightFoot = Utility.FindChild( this.transform, "RightFoot");
        leftHand = Utility.FindChild( this.transform, "LeftHand");
        rightHand = Utility.FindChild( this.transform, "RightHand");
		
		// Inactive children are included, and the first renderer found becomes the blend shape
		// mesh.
		SkinnedMeshRenderer[] skinnedMeshArray = this.GetComponentsInChildren<SkinnedMeshRenderer>(true);
		if (skinnedMeshArray.Length > 0)
		mesh = skinnedMeshArray[0];
		
		Animator[] animatorArray = this.GetComponentsInChildren<Animator>(true);
		if (animatorArray.Length > 0)
		m_Animator = animatorArray[0];
	}	
	
    // Use this for initialization
	void Start () 
	{
		if(mesh == null)
		{
			mesh = GetComponentInChildren<SkinnedMeshRenderer>();
		}
		blendShapeConnection.Initialize( mesh, gameObject );
	}

    public void SetControllerTier(int t, string startstate)
    {
        // A tier index past the end of the list logs an error and leaves the controller unchanged.
        if(t>=m_TierControllerList.Count)
        {
            Debug.LogError("Monster SetControllerTier: Tier "+t+" Doesn't exist!");
            return;
        }
        m_Animator.runtimeAnimatorController = m_TierControllerList[t];
        // The start state is played right after the controller swap, so the new controller begins
        // in that named state.
        m_Animator.Play(startstate);
        
    }
    
	// Update is called once per frame
	void Update () 
	{
		blendShapeConnection.UpdateBlendShapeConnections();
	}
}
