/*
 * Opens the pause screen on press-down, when both the UI manager and its pause screen exist.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour {

    void OnPress(bool isDown)
    {


        if (UIManager.Instance && UIManager.Instance.pauseScreen && 
            isDown)
        {
            UIManager.Instance.pauseScreen.Pause();
        }
    }
}
