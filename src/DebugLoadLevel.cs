/*
 * Reloads a debug scene at startup when the GameManager names one, showing the loading screen
 * around the load.
 */
using UnityEngine;
using System.Collections;

public class DebugLoadLevel : MonoBehaviour {

    IEnumerator Start()
    {

        // Skipped when no GameManager exists or its scene name is empty.
        if(Singleton<GameManager>.Instance && Singleton<GameManager>.Instance.debugReloadLevelScene.Length > 0)
        {
	        Singleton<MenuMainScript>.Instance.ActivateLoadingScreen();
            yield return StartCoroutine(LevelLayer.Load(Singleton<GameManager>.Instance.debugReloadLevelScene));
            // Keeps the loading screen up until LevelLayer.loading completes.
            yield return LevelLayer.loading;
	        Singleton<MenuMainScript>.Instance.DeactivateLoadingScreen();
        }
    }


    void Update()
    {
    }
}
