/*
 * A panel that counts down one delivery. Activate stores the delivery and a completion callback
 * and shows the panel. Update then formats the remaining time each frame and runs the callback
 * once when the time reaches zero. Clicking opens the delivery screen, which offers the free
 * option while the player's free delivery is unused.
 */
using System;
using UnityEngine;

public class MonsterMenuDeliveryPanel : MonoBehaviour {
	public UILabel deliveryTimerLabel;

	private EventDelegate onDone;
	private OBRIFEN.DeliveryBase deliveryData;

	[ContextMenu ("Validate")]
	public bool Validate(){
		bool valid = true;
		if (deliveryTimerLabel == null){
			Utility.EditorMessage(gameObject, "Link timer label!", "Link timer label in delivery panel", true);
			valid = false;
		}
		return valid;
	}
	
	public void Activate(EventDelegate ed, OBRIFEN.DeliveryBase db){
		onDone = ed;
		deliveryData = db;
		
		gameObject.SetActive(true);
	}
	
	public void OnButtonClicked(){
		if (deliveryData != null)
			Singleton<MenuMainScript>.Instance.ActivateDeliveryScreen(deliveryData, !Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.freeDeliveryUsed);
	}

	// Use this for initialization
	void Start () {
		Validate();
	}
	
	// Update is called once per frame
	void Update () {
		if (deliveryTimerLabel != null && deliveryData != null){
			
			long remainingTime = deliveryData.GetRemainingTime();			
			TimeSpan ts = TimeSpan.FromTicks(remainingTime);
			// Only hours, minutes and seconds are shown and days are dropped, so 26 hours
			// remaining shows as 02:00:00.
			string time = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
			
			deliveryTimerLabel.text = time;
			
			if (remainingTime <= 0){
				if (onDone != null) onDone.Execute();
				// Clearing the callback stops it from running again on later frames while the time
				// stays at zero.
				onDone = null;
			}
		}
	}
}
