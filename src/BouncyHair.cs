/*
 * Turns each child of this object into the root of a physics hair chain at start. The child gets a
 * kinematic, gravity-free Rigidbody, and every segment down its first-child line gets a
 * SpringJoint, a light, high-drag Rigidbody and a HairPositionMemory. Update copies bouncyPower
 * into the static settings that HairPositionMemory reads.
 */
using UnityEngine;
using System;

public class BouncyHair : MonoBehaviour {
	[Serializable]
	public class Settings{
		public float bouncyPower = 0.15f;
	}
	/// <summary>
	/// This is static, so with several instances the last one updated in a frame sets the value for
	/// all hair.
	/// </summary>
	public static Settings settings = new Settings();

	public float bouncyPower = 0.15f;
	void Start () {
		Transform parent = transform;
		foreach(Transform firstChildren in transform){
			Transform currentHair = firstChildren.GetChild(0);
			currentHair.parent = null;
			firstChildren.gameObject.AddComponent<Rigidbody>();
			firstChildren.GetComponent<Rigidbody>().useGravity = false;
			firstChildren.GetComponent<Rigidbody>().isKinematic = true;
			while(currentHair != null){
				SpringJoint currentSpr = currentHair.gameObject.AddComponent<SpringJoint>();
				HairPositionMemory currentMem = currentHair.gameObject.AddComponent<HairPositionMemory>();
				currentMem.headRef = parent;
				currentMem.rotateRef = transform;
				currentHair.gameObject.AddComponent<Rigidbody>();
				currentHair.GetComponent<Rigidbody>().drag = 5;
				currentSpr.GetComponent<Rigidbody>().useGravity = false;
				currentHair.GetComponent<Rigidbody>().mass = 0.0001f;

				if(currentHair.childCount != 0){
					currentHair = currentHair.GetChild(0);
				}else{
					currentHair = null;
				}
			}
		}
	}
	void Update(){
		settings.bouncyPower = bouncyPower;
	}
}
