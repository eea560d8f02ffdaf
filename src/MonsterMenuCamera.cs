/*
 * Moves the menu camera between named viewpoints and sways it with the device gyroscope. MoveTo
 * keeps only the chosen viewpoint's scene root active, parents the camera to its pivot at a Z
 * offset and applies its render settings. For the decal position it uses the selected vehicle's
 * decal view point when one exists. The pivot and gyro state are static and shared by all
 * instances.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterMenuCamera : Singleton <MonsterMenuCamera> {

	public enum Positions {
		None,
		Garage,
		Showroom,
		CustomCostume,
        CustomColor,
        CustomDecal,
	}
	private static MonsterMenuCameraPosition currentCamPos = null;

	private static bool gyroActive = false;
	
	private static Quaternion baseGyro = Quaternion.identity;
	private static Quaternion invBaseGyro = Quaternion.identity;
	private static Quaternion baseRot = Quaternion.identity;
	private static Quaternion diffRot = Quaternion.identity;
	private static Quaternion gyroRot = Quaternion.identity;
	
	private static Transform pivot = null;
	private static float cameraZ = 0f;

	public Camera menuCamera = null;
	
	public List <GameObject> sceneRoots = new List<GameObject>();

	public float defaultDecalViewZ = -5f;

	[Range(0, 1.0f)]
	public float gyroSensitivity = 0.1f;
	
	public override void Awake() {
		base.Awake();
		Input.gyro.enabled = true;

		if (menuCamera == null) {
			menuCamera = GetComponentInChildren<Camera>();
		}

		if (Singleton<GameManager>.Instance.loadingLevel) {
			// While a level is loading, Awake stops here and neither registers this camera with
			// the game manager nor initializes the viewpoints.
			return;
		}

		Input.gyro.enabled = true;

		Singleton<GameManager>.Instance.SetActiveMenuCamera(menuCamera);

		MonsterMenuCameraPosition.InitializeAll(sceneRoots);
	}

	public static void MoveTo(Positions position) {
		if (position == Positions.None) {
			return;
		}

		currentCamPos = MonsterMenuCameraPosition.Get(position);

		if (Singleton <MonsterMenuCamera>.Instance == null || currentCamPos == null) {
			return;
		}

		foreach (GameObject root in Singleton<MonsterMenuCamera>.Instance.sceneRoots) {
			root.SetActive(currentCamPos.transform.root.gameObject == root);
		}

        if (position == Positions.CustomDecal) {
            string current_vehicle = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.selectedVehicleName;
            if (Singleton<DecalViewPoint>.Instance != null && !string.IsNullOrEmpty(current_vehicle)) {
                Transform partViewPoint = DecalViewPoint.Get(current_vehicle);
                if (partViewPoint != null) {
                    Singleton<MonsterMenuCamera>.Instance.AttachCameraToPivot(partViewPoint, Singleton<MonsterMenuCamera>.Instance.defaultDecalViewZ);
                    RenderSettingsManager.ApplySet(currentCamPos.renderSettings);

                    return;
                }
            }
        }

        Singleton<MonsterMenuCamera>.Instance.AttachCameraToPivot(currentCamPos.transform, currentCamPos.cameraZ);
		RenderSettingsManager.ApplySet(currentCamPos.renderSettings);
	}
	
	void Update() {
		if (gyroActive) {
			if (currentCamPos == null) {
				gyroActive = false;
				return;
			}

			// Gyro attitude with z and w negated, in the same form used when the base attitude is
			// first captured.
			gyroRot = new Quaternion(Input.gyro.attitude.x, Input.gyro.attitude.y, -Input.gyro.attitude.z, -Input.gyro.attitude.w);
			// The base drifts toward the current attitude at a rate of 0.1 scaled by frame time,
			// so a held tilt slowly eases back toward centre.
			baseGyro = Quaternion.Slerp(baseGyro, gyroRot, 0.1f * Time.deltaTime);
			invBaseGyro = Quaternion.Inverse(baseGyro);
			diffRot = invBaseGyro * gyroRot;
			// Only a gyroSensitivity fraction of the difference is added to the pivot's rotation
			// at attach time; at 0.1, a 20° tilt turns the pivot about 2°.
			pivot.transform.rotation = baseRot * Quaternion.Slerp(Quaternion.identity, diffRot, gyroSensitivity);
		}
	}
	
	void AttachCameraToPivot(Transform newPivot, float newCameraZ) {
		
		if (newPivot == null) {
			pivot = null;
			transform.parent = null;
			
			gyroActive = false;
		}
		else {
			if (pivot != null) {
				// The previous pivot gets back the rotation it had before the gyro moved it.
				pivot.transform.rotation = baseRot;
			}
			
			pivot = newPivot;
			cameraZ = newCameraZ;
			
			transform.parent = pivot;
			transform.localPosition = Vector3.forward * cameraZ;
			transform.localRotation = Quaternion.identity;
			transform.localScale = Vector3.one;
			
			// The base attitude is captured only once, while it is still the identity.
			if (baseGyro == Quaternion.identity) {
				baseGyro = new Quaternion(Input.gyro.attitude.x, Input.gyro.attitude.y, -Input.gyro.attitude.z, -Input.gyro.attitude.w);
			}
			
			baseRot = pivot.transform.rotation;
			
			gyroActive = true;
		}
	}
}
