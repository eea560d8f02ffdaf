/*
 * Sends the menu camera to the position set in cameraName.
 */
using UnityEngine;

public class CameraUpdater : MonoBehaviour
{
	public MonsterMenuCamera.Positions cameraName = MonsterMenuCamera.Positions.Garage;

	public void UpdateCam()
	{
		MonsterMenuCamera.MoveTo(cameraName);
	}
}
