/*
 * Opens the photo album through MenuMainScript when pressed.
 */
using UnityEngine;

public class MonsterMenuPhotoAlbumActivateButton : MonoBehaviour {
	
	public void OnPress() {
		Singleton<MenuMainScript>.Instance.ActivatePhotoAlbum();
	}
}
