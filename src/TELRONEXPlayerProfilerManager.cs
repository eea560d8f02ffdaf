/*
 * Synchronises the active player profile with a cloud store while the profile's cloud-sync option
 * is on. Uploads store the serialized profile under one key. Downloads fetch that key, compare the
 * per-device version records of the local and cloud copies, and then take the cloud copy, resave
 * the local one, or ask the player. After a profile download, a second download fetches codes that
 * are applied one at a time between message boxes. Leaving pause starts a silent sync, and
 * entering pause saves the profile.
 */
using UnityEngine;
using System.Collections;

public class TELRONEXPlayerProfilerManager : Singleton<TELRONEXPlayerProfilerManager>
{
	/// <summary>
	/// This setting is stored in the active profile's options, so replacing the profile can change
	/// it.
	/// </summary>
	public bool enableSync {get {return Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.cloudSync;} set { Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.cloudSync = value;} }

	/// <summary>
	/// Shared by the profile download, the code download and the waiting coroutine. New downloads
	/// start only while it is false.
	/// </summary>
	public bool m_DownloadActive = false;
	public bool m_UploadActive = false;

	#region Active Profile
	public void UploadActiveProfileToCloud()
	{
		if(enableSync == false)
		{
			return;
		}

		m_UploadActive = true;
		Boomlagoon.JSON.JSONObject jsonProfile = new Boomlagoon.JSON.JSONObject();
		string serializedProfile = OBRIFEN.PlayerProfilerManager.Serialize(Singleton<MonsterProfileManager>.Instance.activeProfile);
		Singleton<TELRONEXManager>.Instance.UploadData("cloudprofile",serializedProfile,OnUploadActiveProfileToCloud);
	}
	/// <summary>
	/// The flag clears on every result; a failure is only logged.
	/// </summary>
	void OnUploadActiveProfileToCloud(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
	{
		m_UploadActive = false;
		if(erval == TELRONEXServerError.Value.OK)
		{
			Debug.Log("[TELRONEX] active profile uploaded");
			return;
		}
		Debug.Log("[TELRONEX] active profile upload failed!");
	}
	#endregion

	#region CloudProfile
	/// <summary>
	/// Returns without starting anything if a download is already running or sync is off. In those
	/// cases m_DownloadActive is left as it was.
	/// </summary>
	void DownloadCloudProfile()
	{
		if(m_DownloadActive == true)
		{
			return;
		}
		if(enableSync == false)
		{
			return;
		}
		m_DownloadActive = true;
		Singleton<TELRONEXManager>.Instance.DownloadData("cloudprofile",OnDownloadCloudProfile);
	}
	string cloudProfileData;
	void OnDownloadCloudProfile(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
	{
		if(erval == TELRONEXServerError.Value.OK)
		{
			// Kept so that UseCloud can deserialize it again, including when it runs later from
			// the player's answer to the desync query.
			cloudProfileData = rw.www.text;
			if(string.IsNullOrEmpty(cloudProfileData) == false)
			{
				OBRIFEN.PlayerProfile scp = null;
				try
				{
					scp = OBRIFEN.PlayerProfilerManager.Deserialize(cloudProfileData);
				}
				catch(System.Exception ex)
				{
					scp = null;
					Debug.LogError("[TELRONEX-PP] PlayerProfile deserialization failed");
					Debug.LogException(ex);
				}

				// An unreadable cloud profile leaves the local one in place after the message.
				if(scp == null)
				{
					Singleton<GameManager>.Instance.simpleMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_men_cloudprofile_version");
					Singleton<GameManager>.Instance.simpleMessageBox.openClose.Open();
					Singleton<MonsterProfileManager>.Instance.SaveProfile(); // save to cloud as new device
				}else
				{
					string thisDeviceID = Singleton<MonsterProfileManager>.Instance.activeProfile.GetInstallationID();
					OBRIFEN.DeviceVersions.DeviceVersionInfo thisDeviceData = Singleton<MonsterProfileManager>.Instance.activeProfile.deviceVersions.GetDeviceVersion(thisDeviceID);
					OBRIFEN.DeviceVersions.DeviceVersionInfo serverDeviceData = scp.deviceVersions.GetDeviceVersion(thisDeviceID);
					
					// Takes the cloud copy when this device has no local version record, or when
					// its record matches the cloud's record for this device.
					if(thisDeviceData == null || OBRIFEN.DeviceVersions.DeviceVersionInfo.isSame(serverDeviceData,thisDeviceData))
					{ // same device
						UseCloud();
					}else if(serverDeviceData != null && thisDeviceData !=null && 
					         OBRIFEN.DeviceVersions.DeviceVersionInfo.isAhead(Singleton<MonsterProfileManager>.Instance.activeProfile.deviceVersions.devices,scp.deviceVersions.devices,thisDeviceID))
					{ // cache is ahead of cloud - upload to cloud
						UseLocal();
					}else
					{ // sync issue - need to check with user
						Singleton<GameManager>.Instance.simpleQueryMessageBox.labelText.text = MonsterUtility.Localize("Menus/loc_men_cloudprofile_desync");
						Singleton<GameManager>.Instance.simpleQueryMessageBox.openClose.Open();
						Singleton<GameManager>.Instance.simpleQueryMessageBox.acceptCallback = UseCloud;
						Singleton<GameManager>.Instance.simpleQueryMessageBox.cancelCallback = UseLocal;
					}
				}
			}
			
		}else if(erval == TELRONEXServerError.Value.NotFound)
		{ // no cloud profile upload current
			Singleton<MonsterProfileManager>.Instance.SaveProfile();
		}
		// Cleared at once, even while the desync query waits for the player; its callbacks run
		// later on their own.
		m_DownloadActive = false;
	}
	
	/// <summary>
	/// An active race is quit before the profile is swapped.
	/// </summary>
	void UseCloud()
	{
		if(Singleton<RaceManager>.Instance.raceState != RaceManager.RaceState.Inactive)
		{ // back to menus
			Singleton<RaceManager>.Instance.QuitRace();
		}else if(Singleton<MenuMainScript>.Instance.menuState != MenuMainScript.MenuState.Options 
		         && Singleton<MenuMainScript>.Instance.menuState != MenuMainScript.MenuState.Start)
		{
		}

		// Replaces the active profile with the cached cloud text, then runs the profile-loaded
		// step, any pending come-back reward, and a save.
		Singleton<MonsterProfileManager>.Instance.activeProfile = OBRIFEN.PlayerProfilerManager.Deserialize(cloudProfileData);
		Singleton<MonsterProfileManager>.Instance.OnPlayerProfileLoaded();
		// makes the come back check
		if(Singleton<GameManager>.Instance.m_GivePlayerComeBackReward)
		{
			Singleton<GameManager>.Instance.OnPlayerComesBack();
			Singleton<GameManager>.Instance.m_GivePlayerComeBackReward = false;
		}
		Singleton<MonsterProfileManager>.Instance.SaveProfile();
	}
	
	/// <summary>
	/// Keeps the in-memory profile and saves it.
	/// </summary>
	void UseLocal()
	{
		Singleton<MonsterProfileManager>.Instance.SaveProfile();
	}
	
	/// <summary>
	/// Waits only for the profile download before starting the code download. The busy screen
	/// therefore closes as soon as code fetching begins, and the code download is not awaited. If
	/// sync is off, the loop ends at once.
	/// </summary>
	public IEnumerator DoDownloadCloudProfile(bool loginIfNeeded, bool silent, bool showBlock)
	{
		if(showBlock == true)
		{
			Singleton<GameManager>.Instance.simpleBusyScreen.Open();
		}
		DownloadCloudProfile();
		while(m_DownloadActive == true)
		{
			yield return new WaitForEndOfFrame();
		}
		DownloadIBCodes();
		if(showBlock == true)
		{
			Singleton<GameManager>.Instance.simpleBusyScreen.Close();
		}
	}
	#endregion
	
	#region IBCodes
	void DownloadIBCodes()
	{
		if(enableSync == false)
		{
			return;
		}
		m_DownloadActive = true;
		Singleton<TELRONEXManager>.Instance.DownloadData("ibcodes",OnDownloadIBCodes);
	}
	/// <summary>
	/// Only an OK response whose JSON holds a "codesArray" array starts processing, and in that
	/// case the flag stays set until ProcessCodes finishes. Every other case clears it here.
	/// </summary>
	void OnDownloadIBCodes(TELRONEXManager.RequestWrapper rw, TELRONEXServerError.Value erval)
	{
		if(erval == TELRONEXServerError.Value.OK)
		{
			Boomlagoon.JSON.JSONObject jsonData = Boomlagoon.JSON.JSONObject.Parse(rw.www.text);
			if(jsonData != null)
			{
				Boomlagoon.JSON.JSONArray codesArray = jsonData.GetArray("codesArray");
				if(codesArray != null)
				{
					StartCoroutine(ProcessCodes(codesArray));
					return;
				}
			}
		}
		m_DownloadActive = false;
	}

	/// <summary>
	/// Waits for both message boxes to close first. It then applies each code and waits for any
	/// message box it opens to close before the next code, so code results never overlap earlier
	/// dialogs.
	/// </summary>
	IEnumerator ProcessCodes(Boomlagoon.JSON.JSONArray jsonArray)
	{
		while(Singleton<GameManager>.Instance.simpleQueryMessageBox.gameObject.activeInHierarchy == true)
		{
			yield return new WaitForEndOfFrame();
		}

		while(Singleton<GameManager>.Instance.simpleMessageBox.gameObject.activeSelf == true)
		{
			yield return new WaitForEndOfFrame();
		}

		foreach(Boomlagoon.JSON.JSONValue val in jsonArray)
		{
			MonsterVoucherBox.ProcessCodeAndApply(val.Str,true);
			while(Singleton<GameManager>.Instance.simpleMessageBox.gameObject.activeSelf == true)
			{
				yield return new WaitForEndOfFrame();
			}
		}
		
		m_DownloadActive = false;
	}
	#endregion

	// pause
	void OnApplicationPause(bool pause)
	{
		// A resume starts a silent download with no busy screen, but only when the player account
		// is valid and no download is running.
		if(pause == false)
		{ // resumed
			if(Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.PlayerAccount) == true && m_DownloadActive == false)
			{
				StartCoroutine(DoDownloadCloudProfile(false,true,false));
			}
		}else
		{ // on pause
			Singleton<MonsterProfileManager>.Instance.SaveProfile();
		}
	}
}
