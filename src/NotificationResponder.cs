/*
 * Singleton that, on Awake, calls SetPersistent and names its GameObject NotificationResponder.
 */
using UnityEngine;


public class NotificationResponder : Singleton<NotificationResponder> 
{
	void Awake() 
	{
		base.Awake();
		
		SetPersistent();
		name = "NotificationResponder";
	}
}
