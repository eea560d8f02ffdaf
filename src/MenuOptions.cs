/*
 * Options screen that keeps the recording toggles, account buttons and cloud sync in step with the
 * active profile and the online account state. The Everyplay toggles mirror the profile's
 * recordVideo and recordFace options through paired enabled/disabled icons, and each flip is
 * written straight back to the profile. The profile is saved when the active screen is
 * deactivated. Update re-reads the login, Facebook link and sync state every frame. Actions that
 * need confirmation share the GameManager's simple query message box, setting its text and
 * callbacks before opening it.
 */
using UnityEngine;
using System.Collections;

public class MenuOptions : MenuStateBaseScript
{
	public GameObject		EveryplayEnabledIcon;

	public GameObject		EveryplayDisabledIcon;

	/// <summary>
	/// Both flags are copied from the profile by UpdateEveryplaySupport, and the toggle methods
	/// flip them.
	/// </summary>
	public bool  			EveryplayEnabled = true;

	public GameObject		EveryplayFacecamEnabledIcon;

	public GameObject		EveryplayFacecamDisabledIcon;

	public bool  			EveryplayFacecamEnabled = false;

	public GameObject		cloudSyncButton;

	public UISprite cloudSyncToggle;

	// -- Login Related --
	public GameObject		m_FacebookLinkButton;
	public UILabel			m_FacebookLinkLabel;

	public GameObject		m_LogoutButton;
	public UILabel			m_LogoutLabel;
	
	public GameObject		m_VoucherButton;
	public MonsterVoucherBox m_VoucherBox;

	public UIGrid			m_LeftPanelGrid;
	public UIGrid			m_RightPanelGrid;

	public UILabel			m_VersionLabel;

	public void Awake()
	{
	}

	public void UpdateEveryplaySupport()
	{
		bool disable					= false;

		// When the quality settings report no Everyplay support, all four icons are hidden and
		// both recording options are forced off in the profile.
		if (!Singleton<MonsterQualitySettingsManager>.Instance.m_EveryPlaySupported)
		{
			disable						= true;
		}

		if (disable)
		{
			if (EveryplayFacecamEnabledIcon)
			{
				EveryplayFacecamEnabledIcon.SetActive(false);
			}

			if (EveryplayFacecamDisabledIcon)
			{
				EveryplayFacecamDisabledIcon.SetActive(false);
			}

			if (EveryplayDisabledIcon)
			{
				EveryplayDisabledIcon.SetActive(false);
			}

			if (EveryplayEnabledIcon)
			{
				EveryplayEnabledIcon.SetActive(false);
			}

			Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordFace		= false;
			Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordVideo	    = false;
		}
		else	
		{
			// Otherwise each option shows exactly one of its two icons, and any icon object left
			// unassigned is skipped.
			if (Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordFace)
			{
				if (EveryplayFacecamEnabledIcon)
				{
					EveryplayFacecamEnabledIcon.SetActive(true);
				}

				if (EveryplayFacecamDisabledIcon)
				{
					EveryplayFacecamDisabledIcon.SetActive(false);
				}

			}
			else
			{
				if (EveryplayFacecamEnabledIcon)
				{
					EveryplayFacecamEnabledIcon.SetActive(false);
				}
				
				if (EveryplayFacecamDisabledIcon)
				{
					EveryplayFacecamDisabledIcon.SetActive(true);
				}
			}


			if (Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordVideo)
			{
				if (EveryplayDisabledIcon)
				{
					EveryplayDisabledIcon.SetActive(false);
				}

				if (EveryplayEnabledIcon)
				{
					EveryplayEnabledIcon.SetActive(true);
				}

			}
			else
			{
				if (EveryplayDisabledIcon)
				{
					EveryplayDisabledIcon.SetActive(true);
				}

				if (EveryplayEnabledIcon)
				{
					EveryplayEnabledIcon.SetActive(false);
				}
			}
		}

		// The flags are copied from the profile after any forcing, so the next toggle starts from
		// the stored value.
		EveryplayFacecamEnabled			= Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordFace;
		EveryplayEnabled				= Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordVideo;
	}

	public void UpdateVersionLabel()
	{
		if (m_VersionLabel != null)
		{
			m_VersionLabel.text			= Singleton<GameManager>.Instance.GetVersionStringFull();
		}
	}
	
	public override void Activate()
	{
		base.Activate();
		UpdateEveryplaySupport();
		// Update is called directly so the account buttons and the sync sprite are already correct
		// on the first shown frame.
		Update();

		UpdateVersionLabel();
	}

	public override void Deactivate()
	{
		if (isActive)
		{
			Singleton<MonsterProfileManager>.Instance.SaveProfile();
		}

		base.Deactivate();
	}

	public void Update()
	{
		// Unity calls this each frame while the component is enabled. The sync sprite is shown
		// only while cloud sync is on.
		cloudSyncToggle.enabled = Singleton<TELRONEXPlayerProfilerManager>.Instance.enableSync;

		// Check login screen button state
		if (Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsLoggedIn())
        {
			// The logout button and its label are set only while logged in; otherwise the button
			// is hidden.
			m_LogoutButton.SetActive(true);
			m_LogoutLabel.text					= MonsterUtility.Localize("Menus/loc_men_logout");
        }
		else
		{
			m_LogoutButton.gameObject.SetActive(false);
		}

		// Check Facebook link button state
		if (Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsFBLinked())
        {
			// The Facebook button likewise appears only for a linked account, labelled as unlink.
			m_FacebookLinkButton.gameObject.SetActive(true);
			m_FacebookLinkLabel.text			= MonsterUtility.Localize("Menus/loc_men_unlink");
        }
		else
		{
			m_FacebookLinkButton.gameObject.SetActive(false);
		}
	}

	public void EnableEveryplay()
	{

		// Toggles do nothing without Everyplay support, so the options forced off in
		// UpdateEveryplaySupport stay off.
		if (!Singleton<MonsterQualitySettingsManager>.Instance.m_EveryPlaySupported)
		{
			return;
		}

		// Flips the flag, swaps which icon shows and writes the new value to recordVideo. The
		// change reaches storage when Deactivate saves the profile.
		if (EveryplayEnabled)
		{
			EveryplayDisabledIcon.SetActive(true);
			EveryplayEnabledIcon.SetActive(false);
			EveryplayEnabled				= false;	
		}
		else
		{
			EveryplayDisabledIcon.SetActive(false);
			EveryplayEnabledIcon.SetActive(true);
			EveryplayEnabled				= true;
		}

		Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordVideo				= EveryplayEnabled;
	}

	public void EnableEveryplayFacecam()
	{
		if (!Singleton<MonsterQualitySettingsManager>.Instance.m_EveryPlaySupported)
		{
			return;
		}

		// Same flip for the face camera, written to recordFace.
		if (EveryplayFacecamEnabled)
		{
			EveryplayFacecamEnabledIcon.SetActive(false);
			EveryplayFacecamDisabledIcon.SetActive(true);
			EveryplayFacecamEnabled			= false;
		}
		else
		{
			EveryplayFacecamEnabledIcon.SetActive(true);
			EveryplayFacecamDisabledIcon.SetActive(false);
			EveryplayFacecamEnabled			= true;
		}

		Singleton<MonsterProfileManager>.Instance.activeProfile.gameOptions.recordFace				= EveryplayFacecamEnabled;
	}

	public void ResetProgressButton()
	{
		Singleton<GameManager>.Instance.simpleQueryMessageBox.labelText.text						= MonsterUtility.Localize("Menus/loc_options_wipeprogress");
		// The progress reset runs only if the player accepts the message box.
		Singleton<GameManager>.Instance.simpleQueryMessageBox.acceptCallback						= Singleton<GameManager>.Instance.ResetProgress;
		Singleton<GameManager>.Instance.simpleQueryMessageBox.openClose.Open();
	}

	// -- Login Related --
	public void OnOBRIFENButtonPress()
	{	
		// log out
		if (Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsLoggedIn())
		{
			// When logged in, the box asks to confirm logout and clears any cancel callback left
			// from an earlier use of the shared box. When logged out, the sign-in screen opens
			// instead.
			Singleton<GameManager>.Instance.simpleQueryMessageBox.labelText.text					= MonsterUtility.Localize("Menus/loc_message_obrifen_account_logout");
			Singleton<GameManager>.Instance.simpleQueryMessageBox.acceptCallback					= Singleton<TELRONEXAccountManager>.Instance.TriggerLogout;
			Singleton<GameManager>.Instance.simpleQueryMessageBox.cancelCallback					= null;
			Singleton<GameManager>.Instance.simpleQueryMessageBox.openClose.Open();
		}
		// log in
		else
		{
			Singleton<GameManager>.Instance.m_SignInScreen01.m_OpenClose.Open();
		}
	}
	
	public void OnFBButtonPress()
	{
		if (Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsFBLinked())
		{
			// No email supplied, just do it...
			if (string.IsNullOrEmpty(Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_Username))
			{
				// Both branches confirm the same unlink call. Only the message differs, chosen by
				// whether the account has a username.
				Singleton<GameManager>.Instance.simpleQueryMessageBox.labelText.text				= MonsterUtility.Localize("Facebook/loc_message_fb_account_unlink_hard");
				Singleton<GameManager>.Instance.simpleQueryMessageBox.acceptCallback				= Singleton<TELRONEXAccountManager>.Instance.TriggerFacebookAccountUnlink;
				Singleton<GameManager>.Instance.simpleQueryMessageBox.cancelCallback				= null;
				Singleton<GameManager>.Instance.simpleQueryMessageBox.openClose.Open();
			}
			else
			{
				Singleton<GameManager>.Instance.simpleQueryMessageBox.labelText.text				= MonsterUtility.Localize("Facebook/loc_message_fb_account_unlink_easy");
				Singleton<GameManager>.Instance.simpleQueryMessageBox.acceptCallback				= Singleton<TELRONEXAccountManager>.Instance.TriggerFacebookAccountUnlink;
				Singleton<GameManager>.Instance.simpleQueryMessageBox.cancelCallback				= null;
				Singleton<GameManager>.Instance.simpleQueryMessageBox.openClose.Open();
			}
		}
		else
		{
			// An account that is not linked yet starts linking through the account manager.
			Singleton<TELRONEXAccountManager>.Instance.TriggerValidateFacebookLink();
		}
	}


	IEnumerator TriggerCloudSync()
	{
		Singleton<GameManager>.Instance.simpleBusyScreen.Open();

		// Validity is recorded before validation, so the cloud profile is downloaded only for an
		// account that was valid both before and after. The busy screen stays open across both
		// waits.
		bool wasvalid 					= Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.PlayerAccount);

		yield return Singleton<TELRONEXManager>.Instance.StartCoroutine(Singleton<TELRONEXManager>.Instance.Validate(TELRONEXManager.ValidationAttributes.PlayerAccount, true, false, false, "TriggerCloudSync"));

		// if it was valid before get the latest of the latest.
		if (Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.PlayerAccount) && wasvalid)
		{
			yield return Singleton<TELRONEXPlayerProfilerManager>.Instance.StartCoroutine(Singleton<TELRONEXPlayerProfilerManager>.Instance.DoDownloadCloudProfile(false, true, false));
		}

		Singleton<GameManager>.Instance.simpleBusyScreen.Close();
	}

	public void CloudSyncButton()
	{
		// Enable / Disable cloud profile synchonization
		if (Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsLoggedIn())
		{
			// When logged in, sync is flipped, and turning it on starts a validate-and-download
			// pass. The direct Update call refreshes the sync sprite at once. When logged out, the
			// sign-in prefab opens instead.
			Singleton<TELRONEXPlayerProfilerManager>.Instance.enableSync		= !Singleton<TELRONEXPlayerProfilerManager>.Instance.enableSync;
			
			// Auto Force Refresh.
			if (Singleton<TELRONEXPlayerProfilerManager>.Instance.enableSync)
			{
				StartCoroutine(TriggerCloudSync());
			}

			Update();
		}
		else
		{
			Singleton<GameManager>.Instance.m_SignInPrefab.m_OpenClose.Open();
		}
	}

	/*
		-- Rightpanel --
	*/

	public void OnVoucherPress()
	{
		// Entering a voucher needs a login; otherwise the sign-in prefab opens.
		if (Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsLoggedIn())
		{
			m_VoucherBox.m_OpenClose.Open();
		}
		else
		{
			Singleton<GameManager>.Instance.m_SignInPrefab.m_OpenClose.Open();
		}
	}
}
