/*
 * Holds body-shape values for a monster. Initialize sets fat to 50, marks both shape indices unset
 * with -1 and clears the shapes-initialized flag.
 */
using UnityEngine;

public class MonsterCustomization : MonsterComponent {


	[HideInInspector]
	public float fatValue;
	[HideInInspector]
	public float muscleValue;
	
	[HideInInspector]
	public int fatBSIndex = -1;
	[HideInInspector]
	public int muscleBSIndex = -1;
	
	[HideInInspector]
	public bool shapesInitialized = false;
	
	
	
	public override void Initialize( MonsterMain mm ){
		base.Initialize(mm);
		fatValue = 50f;
		
		fatBSIndex = -1;
		muscleBSIndex = -1;
		
		shapesInitialized = false;

	}


	public override void UpdateComponent () {
		
	}
}
