/*
 * Carries a part's model and the VehicleStats it contributes; AddToObject adds the component with
 * zero-valued stats, and VehicleUpgradePath reads each one as an upgrade level.
 */
using UnityEngine;
using Boomlagoon.JSON;

public class VehiclePartScript : MonoBehaviour
{

	public GameObject model;
	public VehicleStats statValue;
	
	public static VehiclePartScript AddToObject(GameObject obj)
	{
		VehiclePartScript component = (VehiclePartScript) obj.AddComponent(typeof(VehiclePartScript));
		component.statValue = new VehicleStats();
		return component;
	}
	
	private void Start(){
	}
	
	private void Update() {
	
	}

}
