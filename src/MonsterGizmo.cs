/*
 * When drawGizmos is on, draws an editor gizmo: a line linelen units straight up from the object,
 * capped by a sphere of radius spheresize.
 */
using UnityEngine;

public class MonsterGizmo : MonoBehaviour {
	public bool drawGizmos = false;
	public float linelen = 30;
	public float spheresize = 3;
	public void Start(){
		
	}
	
	public void Update(){
		
	}
	
	public void OnDrawGizmos(){
		if( !drawGizmos ) return;
		Vector3 pt = transform.position + Vector3.up * linelen;
		Gizmos.DrawLine( transform.position, pt );
		Gizmos.DrawSphere(pt, spheresize);
	}
	
}
