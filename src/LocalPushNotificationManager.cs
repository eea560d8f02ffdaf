/*
 * Schedules Android local notifications and stores, under caller-chosen tracking ids, the
 * notification id each one received. That map is saved to a file so it survives restarts. At start
 * the map is loaded and the id of the notification that launched the app is requested. Every
 * tracking id mapped to that id then runs the callback registered for it. Scheduling with a
 * tracking id first cancels any notification already tracked under it.
 */
using UnityEngine;
using System.Collections.Generic;

using System.IO;
using System;


public class LocalPushNotificationManager : Singleton<LocalPushNotificationManager>
{
	public delegate void UserCallback(string trackingid);
	
	// convenient tracking mechanism
	Dictionary<string, int> trackedNotifications = new Dictionary<string, int>();
	
	// registered for specific calls after being called from onnotificationopen
	Dictionary<string, UserCallback> notificationCallbacks = new Dictionary<string, UserCallback>();
	
	void Start()
	{
		// Load runs before the launch id is requested, so the saved tracking ids are in memory
		// when OnNotificationIdLoaded matches against them.
		Load();
		
		SA_Singleton<AndroidNotificationManager>.instance.OnNotificationIdLoaded += OnNotificationIdLoaded;
		SA_Singleton<AndroidNotificationManager>.instance.LocadAppLaunchNotificationId();
	}

	public void Save()
	{
		string dirPath = Application.persistentDataPath + "/";
		
		try 
		{
			if(!Directory.Exists(dirPath))
			{
				Directory.CreateDirectory(dirPath);	
			}
			
			string savePath = dirPath + "localnotifications.dat";
			
			// The file holds an Int32 count followed by one length-prefixed string and one Int32
			// per entry. The file is opened without truncation, so older trailing bytes may
			// remain, but Load never reads past the count.
			Stream saveFileStream = new FileStream( savePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None );
			if ( saveFileStream != null )
			{
				BinaryWriter writer = new BinaryWriter( saveFileStream );
				
				int notcount = trackedNotifications.Count;
				writer.Write(notcount);
				foreach (var entry in trackedNotifications)
				{
					writer.Write(entry.Key);
					writer.Write(entry.Value);
				}
				
				writer.Close();
			}
		}
		catch (Exception e) 
		{
			Debug.LogError("Error writing localnotifications");
			Debug.LogException(e);
		}
	}
	
	public void Load()
	{
		string savePath = Application.persistentDataPath + "/localnotifications.dat";
		try 
		{
			if ( !File.Exists(savePath) )
			{
				return;
			}
			
			Stream saveFileStream = new FileStream( savePath, FileMode.Open, FileAccess.Read, FileShare.None );
			
			try
			{
				if (saveFileStream != null)
				{
					BinaryReader reader = new BinaryReader( saveFileStream );
				
					// Existing entries are dropped before reading, so the file's contents replace
					// the map instead of merging with it.
					trackedNotifications.Clear();

					int notcount = reader.ReadInt32();
					
					for (int i=0; i<notcount; ++i)
					{
						string key = reader.ReadString();
						int value = reader.ReadInt32();
						
						trackedNotifications.Add(key, value);
					}
					
					reader.Close();
				}
			}
			catch (Exception e)
			{
				Debug.LogException(e);
				saveFileStream.Close();
			}
		}
		catch (Exception e) 
		{
			Debug.LogError("Error reading localnotifications");
			Debug.LogException(e);
		}
	}
	
	public void RegisterUserCallback(string trackingid, UserCallback ucb)
	{
		// Dictionary.Add throws if a callback is already registered for this tracking id.
		notificationCallbacks.Add(trackingid, ucb);
	}

	public int CreateNotification(string title, string text, int afterseconds, string trackingid = null)
	{
		Debug.Log("[NOT] creating " + title + " " + text + " after " + afterseconds.ToString() + " tracking id: " + trackingid );

		// Cancelling first removes any earlier entry for the same tracking id. The Add below
		// therefore cannot hit a duplicate key, and a rescheduled notification replaces the old
		// one.
		CancelNotification(trackingid);

		int notid = 0;
		notid = SA_Singleton<AndroidNotificationManager>.instance.ScheduleLocalNotification( title, text, afterseconds );
		
		Debug.Log("[NOT] created: " + notid.ToString() );

		// An id of 0 is treated as not scheduled and is never tracked.
		if ( !string.IsNullOrEmpty(trackingid) &&
		     notid != 0)
		{
			trackedNotifications.Add(trackingid, notid);
		}

		Save();
		
		return notid;
	}
	
	public void CancelNotification(int notid)
	{
		SA_Singleton<AndroidNotificationManager>.instance.CancelLocalNotification(notid, true);
	}
	
	public void CancelAllNotification()
	{
		SA_Singleton<AndroidNotificationManager>.instance.CancelAllLocalNotifications();
	}
	
	public void CancelNotification(string trackingid)
	{
		int notid = 0;
		if (	!string.IsNullOrEmpty(trackingid) &&
		    	trackedNotifications.TryGetValue(trackingid, out notid)
		    )
		{
			CancelNotification(notid);
			
			trackedNotifications.Remove(trackingid);

			Save();
		}
	}
	
	// NOTIFICATION MANAGER CALLSBACKS
	void OnNotificationIdLoaded(int notificationid) 
	{
		Debug.Log("App was launched with notification id: " + notificationid );
		// found a match, call user registered function
		foreach (KeyValuePair<string,int> entry in trackedNotifications)
		{
			if ( entry.Value == notificationid )
			{
				UserCallback func = null;
				if ( notificationCallbacks.TryGetValue(entry.Key, out func) )
				{
					if ( func != null )
					{
						func.Invoke(entry.Key);
					}
				}
			}
		}
	}
}
