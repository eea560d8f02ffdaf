/*
 * Photo album popup that pages through ScreenshotManager's session screenshots, saves the current
 * one permanently and shares it to Facebook. Open shows the popup and resets to the first photo,
 * and Left and Right wrap around the list. Sharing runs as a coroutine. It shows a busy screen,
 * validates the Facebook account, uploads the photo as a JPG and waits until the upload callback
 * clears m_UploadActive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MonsterMenuPhotoAlbumPopup : MonoBehaviour {
	
	public UITexture photoTexture;
	public UIButton	m_ButtonSave;
	public UIButton	m_ButtonShare;
	public UIButton	m_ButtonLeft;
	public UIButton	m_ButtonRight;

	/// <summary>
	/// Index into screenshotList. Initialize, Left and Right keep it in range while the list is not
	/// empty.
	/// </summary>
	int screenshotIndex = 0;

	/// <summary>
	/// Set by UploadImage and cleared by OnUploadImage; the share coroutine waits on this flag.
	/// </summary>
	bool m_UploadActive;

	public void Open() {
		gameObject.SetActive(true);
		Initialize ();
	}

	public void Close(){
		gameObject.SetActive(false);
	}

	public void SetPhoto(){
		photoTexture.mainTexture = Singleton<ScreenshotManager>.Instance.screenshotList[screenshotIndex];
	}

	public void Initialize(){
		// With no screenshots, all four buttons are hidden and no photo is set, so the paging and
		// sharing buttons cannot be pressed.
		bool notEmpty = Singleton<ScreenshotManager> .Instance.screenshotList.Count!=0;
		m_ButtonSave.gameObject.SetActive(notEmpty);
		m_ButtonShare.gameObject.SetActive(notEmpty);
		m_ButtonLeft.gameObject.SetActive(notEmpty);
		m_ButtonRight.gameObject.SetActive(notEmpty);

		if (!notEmpty) {
			return;
		}

		if (photoTexture == null) {
			// Falls back to a direct child named Photo when no texture is linked.
			Transform photoT =this.transform.FindChild ("Photo");
			if (photoT) {
				photoTexture = photoT.GetComponent<UITexture>();
			}
		}

		screenshotIndex = 0;
		SetPhoto ();
	}

	public void Left(){
		screenshotIndex--;
		// Wraps around: with five photos, Left from index 0 goes to index 4.
		if (screenshotIndex < 0) {
			screenshotIndex = Singleton<ScreenshotManager> .Instance. screenshotList.Count-1;
		}
		SetPhoto ();
	}

	public void Right(){

		screenshotIndex++;
		if (screenshotIndex >= Singleton<ScreenshotManager> .Instance. screenshotList.Count) {
			screenshotIndex =0;
		}
		SetPhoto ();
	}
	
	public void SaveLocally(){
		if (Singleton<ScreenshotManager> .Instance. screenshotList.Count > 0) {
			//make the session screenshot permanent:
			Singleton<ScreenshotManager>.Instance.SaveSessionScreenshot( screenshotIndex );
			GameManager.ShowMessageBox( "Menus/loc_men_photoalbum_saved_msg", true );
		}
	}

	IEnumerator FacebookSharePhoto() {
		Singleton<GameManager>.Instance.simpleBusyScreen.Open();
		yield return Singleton<TELRONEXManager>.Instance.StartCoroutine(Singleton<TELRONEXManager>.Instance.Validate(TELRONEXManager.ValidationAttributes.FacebookAccount, true, false, false, "FacebookSharePhoto")); 
		
		if(Singleton<TELRONEXManager>.Instance.IsValid(TELRONEXManager.ValidationAttributes.FacebookAccount)) {
			if(m_UploadActive) yield break;
			UploadImage (photoTexture.mainTexture as Texture2D);
			
			// Polls once per frame until OnUploadImage clears the flag. The busy screen is then
			// closed, and it is also closed when validation fails.
			while(m_UploadActive) {
				yield return new WaitForEndOfFrame();
			}
		}
		Singleton<GameManager>.Instance.simpleBusyScreen.Close();
	}
	
	public void ShareOnline() {
			StartCoroutine(FacebookSharePhoto());
		
	}
	
	public void UploadImage(Texture2D tex)
	{
		// The current texture must be a Texture2D. It is encoded as JPG and posted to me/photos in
		// the form field "image".
		byte[] bytes = tex.EncodeToJPG();
		
		WWWForm form = new WWWForm();
		form.AddBinaryData("image", bytes);
		
		m_UploadActive = true;
		FB.API("me/photos", Facebook.HttpMethod.POST, OnUploadImage , form);
	}
	
	public void OnUploadImage(FBResult res)
	{
		if (!string.IsNullOrEmpty(res.Error))
		{
			Debug.LogError(res.Error);
		}
		else
		{
			Debug.Log("[FB] image upload: " + res.Text);
			Singleton<AchievementsManager>.Instance.UnlockAchievement("Achieve_PhotoShare");
		}
		// Cleared on success and on error alike, so the waiting coroutine always ends.
		m_UploadActive = false;
	}
}
