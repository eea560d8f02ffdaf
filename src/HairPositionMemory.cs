/*
 * Keeps a hair segment near its rest offset from headRef and out of the Shoulder layer. Start
 * stores that offset and rotation, so headRef must be set before it runs. Each physics step either
 * snaps to a Shoulder hit found within one unit along the last movement, or pulls back toward the
 * offset, scaled by BouncyHair.settings.bouncyPower.
 */
using UnityEngine;

public class HairPositionMemory : MonoBehaviour {
	Vector3 lastFramePos;
	Vector3 backPos;
	Quaternion backRot;
	public Transform headRef;
	public Transform rotateRef;

	void Start () {
		backPos = transform.position - headRef.position;
		backRot = transform.rotation;
		gameObject.layer = LayerMask.NameToLayer("Hair");
		lastFramePos = transform.position;
	}
	void FixedUpdate () {
		if(headRef != null){
			RaycastHit hit;
			if(Physics.Raycast(lastFramePos, transform.position - lastFramePos, out hit, 1, 1 << LayerMask.NameToLayer("Shoulder"))){
				float distance = Vector3.Distance(transform.position, hit.point);
				transform.position = hit.point;
				GetComponent<Rigidbody>().AddForce(hit.normal * distance * Time.deltaTime);
				Rigidbody selected = GetComponent<Rigidbody>();
				// The segment and its direct parent both get the full push, then it halves at each
				// level up: a distance of 0.4 gives 0.4, 0.4, 0.2, 0.1 and so on.
				while(selected.transform.parent != null){
					selected = selected.transform.parent.GetComponent<Rigidbody>();
					selected.AddForce(hit.normal * distance * Time.deltaTime);
					distance /= 2;
				}
			}else{
				GetComponent<Rigidbody>().AddForce((headRef.position + headRef.rotation * backPos - transform.position) * Time.deltaTime * BouncyHair.settings.bouncyPower);
			}
		}else{
			GetComponent<Rigidbody>().AddForce((headRef.position + headRef.rotation * backPos - transform.position) * Time.deltaTime * BouncyHair.settings.bouncyPower);
		}
		transform.rotation = headRef.rotation * backRot;
		lastFramePos = transform.position;
	}
}
