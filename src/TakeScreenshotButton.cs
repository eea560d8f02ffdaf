/*
 * Button handler that asks the screenshot manager for an in-game screenshot.
 */
using UnityEngine;
using OBRIFEN;

public class TakeScreenshotButton : MonoBehaviour 
{
	public void OnPress()
	{
		Singleton<MonsterScreenshotManager>.Instance.TakeInGameScreenshot();
	}
}
