using UnityEngine;

/// <summary> 
/// Menu State Zoom Bike: 
/// </summary> 
public class MenuStateZoomBike : MenuStateBaseScript {

	public Camera viewCam;
	/// <summary><para>Activate()</para><para>When this menu state begins</para></summary> 
	public override void Activate() {
		base.Activate();

		if(viewCam != null){
			// Zoomed view narrows the field of view to 40. Deactivate restores it to 60, not to
			// the earlier value.
			viewCam.fieldOfView = 40f;
		}
	}
	
	/// <summary><para>Deactivate()</para><para>Whe this menu state ends</para></summary> 
	public override void Deactivate() {
		base.Deactivate();
		
		if(viewCam != null){
			viewCam.fieldOfView = 60f;
		}
	}
}
