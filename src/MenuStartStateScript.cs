/*
 * Drives the start screen as a menu state: on each active frame it picks which sign-in buttons to
 * show from the TELRONEX cookie. When the cookie is not logged in, both buttons show localized
 * sign-in text. When the cookie is linked to the Facebook user who is logged in, only the Facebook
 * button shows, with that friend's short name and picture. Any other login shows only the TELRONEX
 * button with the cookie's display name. Activate hides the bike menu, and Deactivate shows it
 * again and drops the friend's image subscription.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary> 
/// Menu Start State: Used in the main screen where the context buttons are defined 
/// </summary> 
public class MenuStartStateScript : MenuStateBaseScript {
	public MonsterSignInButton m_SignInButtonFB;
	public MonsterSignInButton m_SignInButtonTELRONEX;

	private FBFriend m_MeFacebookFriend;
	/// <summary>
	/// Set on the first Activate so the cookie digest and boot-up ad run once per instance, not on
	/// every return to this screen.
	/// </summary>
	private bool m_OnceOnly;
	/// <summary><para>Activate()</para><para>When this menu state begins</para></summary> 
	public override void Activate() {

		base.Activate();

		if (BikeMenuManager.instance != null) {
			BikeMenuManager.instance.gameObject.SetActive(false);
		}

		if (!m_OnceOnly) {
			m_OnceOnly = true;

			Singleton<TELRONEXManager>.Instance.StartCoroutine(Singleton<TELRONEXManager>.Instance.DigestCookie());
			Singleton<AddsManager>.Instance.CacheAndShowAd("GameBootup");
		}

		m_MeFacebookFriend = null;
	}

	public void Update(){
		if(isActive){
			// Both buttons are hidden first on every frame, so only the branch taken below decides
			// which ones end up visible.
			m_SignInButtonFB.gameObject.SetActive(false);
			m_SignInButtonTELRONEX.gameObject.SetActive(false);

			if(Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsLoggedIn() == false){
				m_SignInButtonFB.gameObject.SetActive(true);
				m_SignInButtonFB.m_Texture.gameObject.SetActive(false);
				m_SignInButtonFB.m_Label.text = MonsterUtility.Localize("General/loc_obrifen_signinfb"); // Sign In with Facebook

				m_SignInButtonTELRONEX.gameObject.SetActive(true);
				m_SignInButtonTELRONEX.m_Label.text = MonsterUtility.Localize("General/loc_obrifen_signin_obrifen"); // Sign In with OBRIFEN Account
				m_SignInButtonTELRONEX.m_Texture.gameObject.SetActive(false);

			} else if(Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.IsFBLinked() == true && FB.IsLoggedIn == true &&
				      FB.UserId == Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_FacebookID){
				m_SignInButtonFB.gameObject.SetActive(true);
				// The friend lookup repeats each frame until it succeeds, so the image callback is
				// added only once, when the friend is first found.
				if(m_MeFacebookFriend == null){
					m_MeFacebookFriend = Singleton<FBFriends>.Instance.FindFriendData(FB.UserId);
					if(m_MeFacebookFriend != null){

						m_MeFacebookFriend.imageResource.resourceUsers.Add(OnUpdateImage);

						m_SignInButtonFB.m_Label.text = m_MeFacebookFriend.shortname;

						if(m_MeFacebookFriend.imageResource.texImage != null){
							m_SignInButtonFB.m_Texture.gameObject.SetActive(true);
							m_SignInButtonFB.m_Texture.mainTexture = m_MeFacebookFriend.imageResource.texImage;
						} else {
							m_SignInButtonFB.m_Texture.gameObject.SetActive(false);
						}
					}

				} else {

					m_MeFacebookFriend.imageResource.MarkAsUsed(false);

				}
			} else {
				m_SignInButtonTELRONEX.gameObject.SetActive(true);
				m_SignInButtonTELRONEX.m_Label.text = Singleton<TELRONEXManager>.Instance.m_TELRONEXCookie.m_DisplayName;
				m_SignInButtonTELRONEX.m_Texture.gameObject.SetActive(true);
			}
		}
	}

	/// <summary>
	/// Image callback registered above; it clears the texture first so that a missing image leaves
	/// it blank rather than showing an old one.
	/// </summary>
	void OnUpdateImage(){
		m_SignInButtonFB.m_Texture.gameObject.SetActive(true);
		m_SignInButtonFB.m_Texture.mainTexture = null;

		if(m_MeFacebookFriend != null && m_MeFacebookFriend.imageResource.texImage != null){
			m_SignInButtonFB.m_Texture.mainTexture = m_MeFacebookFriend.imageResource.texImage;
		}
	}

	/// <summary><para>Deactivate()</para><para>Whe this menu state ends</para></summary> 
	public override void Deactivate() {
		base.Deactivate();

		if(m_MeFacebookFriend != null){
			m_MeFacebookFriend.imageResource.resourceUsers.Remove(OnUpdateImage);
			m_MeFacebookFriend = null;
		}

		if (BikeMenuManager.instance != null) {
			BikeMenuManager.instance.gameObject.SetActive(true);
		}
	}

	public override void OnBackButtonPressed(){
		// On the start screen, back quits the application instead of switching to a back state.
		Application.Quit();
	}
}
