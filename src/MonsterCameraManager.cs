/*
 * Drives the single rendering camera (finalCameraTransformObject and finalCameraCamera) from other
 * camera controllers, whose child cameras only supply a local pose and lens. The current pose and
 * lens live in blendCurrent. A blend area interpolates it from blendStart to blendEnd. An active
 * camera area feeds it from its controller's smoothObj. Activation calls reset it from the new
 * controller's camera. Each LateUpdate adds blendCurrent's local position to a follow point, which
 * is the player target or an area controller's position. It then applies rotation, field of view
 * and clip planes, then layers the active shake on top and moves the screenshot cameras' parents
 * to the player's head.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterCameraManager : Singleton<MonsterCameraManager> {
	
	//GameObjects with our cameracontroller scripts
	public List<MonsterCameraController>	cameraControllerList = new List<MonsterCameraController>();
	/// <summary>
	/// Index into cameraControllerList for the controller used outside camera areas. Activate
	/// raises a negative value to 0.
	/// </summary>
	public int								activeCameraControllerIndex = -1;
	
	public MonsterCameraController 			activeCameraController;
	public MonsterCameraAreaDistanceCurve	activeBlendCameraArea;
	MonsterCameraAreaDistanceCurve			lastBlendCameraArea;
	
	public Vector3							playerTargetPosition = Vector3.zero;
		
	public MonsterCameraArea				activeCameraArea;
	public GameObject						activeCameraShake;
	
	//This is the one thats actually rendering the frame
	public GameObject						finalCameraTransformObject;
	public Camera							finalCameraCamera;
	
	/// <summary>
	/// Position and rotation pair copied from, or blended between, transforms without holding a
	/// Transform.
	/// </summary>
	[System.Serializable]
	public class TransformLite{
		public Vector3 			position = new Vector3(0.0f, 0.0f, 0.0f);
		public Quaternion		rotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
		public TransformLite(){
			this.position = new Vector3(0.0f, 0.0f, 0.0f);
			this.rotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
		}
		public TransformLite(Vector3 p, Quaternion r){
			this.position = p;
			this.rotation = r;
		}
		public void Set(TransformLite t){
			this.position = t.position;
			this.rotation = t.rotation;
		}
		public void SetLocal(Transform t){
			this.position = t.localPosition;
			this.rotation = t.localRotation;
		}
		public void Blend(TransformLite start, TransformLite end, float v){
			// Vector3.Slerp interpolates direction and length about the origin, so blended local
			// offsets swing along an arc rather than a straight line. Unity clamps v to 0..1.
			this.position = Vector3.Slerp(start.position, end.position, v);
			this.rotation = Quaternion.Slerp(start.rotation, end.rotation, v);
		}
		public void Move(Vector3 m){
			this.position = this.position + m;
		}
	}
	
	[System.Serializable]
	public class CameraBlend{
		public TransformLite t = new TransformLite();
		public float fov;	
		public float clipNear;
		public float clipFar;
		
		public CameraBlend(){
			this.t = new TransformLite();
			// Defaults used until Set is called: 70 degree field of view, near plane 10, far plane
			// 2000.
			this.fov = 70.0f;
			this.clipNear = 10.0f;
			this.clipFar = 2000.0f;
			
		}
		
		public void Set(Camera targetcam, Transform overridet){
			// Lens values come from the camera, while the pose comes from the override transform,
			// which is the smoothObj when UpdateBlend calls this.
			Set(targetcam);
			this.t.SetLocal(overridet);
		}
				
		public void Set(Camera targetcam){
			// Local values are copied, so the pose is relative to the camera's parent. LateUpdate
			// later adds a world follow point to the position.
			this.t.SetLocal(targetcam.transform);
			this.fov = targetcam.fieldOfView;
			this.clipNear = targetcam.nearClipPlane;
			this.clipFar = targetcam.farClipPlane;
		}
		
		public void Set(CameraBlend cb){
			this.t.Set(cb.t);
			this.fov = cb.fov;
			this.clipNear = cb.clipNear;
			this.clipFar = cb.clipFar;
		}
		
		public void Blend(CameraBlend start, CameraBlend end, float v){
			this.t.Blend(start.t, end.t, v);
			this.fov = Mathf.Lerp(start.fov, end.fov, v);
			this.clipNear = Mathf.Lerp(start.clipNear, end.clipNear, v);
			this.clipFar = Mathf.Lerp(start.clipFar, end.clipFar, v);
		}
	}
	
	public CameraBlend	blendStart = new CameraBlend();
	public CameraBlend	blendEnd = new CameraBlend();
	public CameraBlend	blendCurrent = new CameraBlend();
	
	public void SwitchBlur(bool e) {
		if (finalCameraCamera) {
			var blr = finalCameraCamera.GetComponent<Blur>();
			if (blr) {
				blr.enabled = e;	
			}
		}
	}
	
	public TransformLite							finalValue = new TransformLite();
	
	/// <summary>
	/// One instantiated shake object per shake prefab, created on first use and reused afterwards.
	/// </summary>
	Dictionary<GameObject, GameObject>	cameraShakes = new Dictionary<GameObject, GameObject>();
	
	public float							m_CrashedFollowSpeedMultiplier = 2.0f;
	
	/// <summary>
	/// Each frame the parent of each of these cameras is moved to the player's head position.
	/// </summary>
	public List<Camera> screenshotCameraList = new List<Camera>();
	
	//----------------------------------------------------

	public void OnEnterBlendCameraArea(MonsterCameraAreaDistanceCurve area) {
		// The blend starts from whatever is currently shown, so entering an area causes no jump.
		blendStart.Set(blendCurrent);
		// An area with a targetObject blends toward its targetCamera. Without one, it blends back
		// toward the active controller's camera.
		if (area.targetObject) {
			blendEnd.Set(area.targetCamera);	
			lastBlendCameraArea = area;
		} else {
			blendEnd.Set(activeCameraController.camera);		
			lastBlendCameraArea = null;
		}
		activeBlendCameraArea = area;
	}
	
	public void OnExitBlendCameraArea(MonsterCameraAreaDistanceCurve area) {
		if (area.targetObject == null) {
			// On exit, blendCurrent jumps to the end state: the controller's camera, or the last
			// blendEnd.
			blendCurrent.Set(activeCameraController.camera);	
		} else {
			blendCurrent.Set(blendEnd);			
		}
		activeBlendCameraArea = null;
	}
	
	public void UpdateBlend(){
		if(activeBlendCameraArea) {			
			if(activeBlendCameraArea.targetObject) {
				// The target camera is read again every frame, so a moving target camera is
				// followed during the blend.
				blendEnd.Set(activeBlendCameraArea.targetCamera);
			}
			// blendvalue comes from the area and sets how far along the blend is: 0 shows
			// blendStart and 1 shows blendEnd.
			blendCurrent.Blend(blendStart, blendEnd, activeBlendCameraArea.blendvalue);
			if(activeBlendCameraArea.noTransition) {
				blendCurrent.Set(blendEnd);	
			}
		}
		
		// Without a blend area, an active camera area drives the pose through its controller's
		// smoothObj. When there is neither, blendCurrent keeps its last value.
		if(activeCameraArea && !activeBlendCameraArea) {
			if(activeCameraArea) {
				if(activeCameraArea.monsterCameraController)
				{
					if(activeCameraArea.monsterCameraController.camera)
					{
						blendCurrent.Set(activeCameraArea.monsterCameraController.camera, activeCameraArea.monsterCameraController.smoothObject.transform);	
					}
				}		
			}
		}
	}

	public void LateUpdate(){
		
		if(m_DebugFlyCamera)
		{
			// Fly mode pushes the camera along world forward at m_DebugFlySpeed and skips all
			// blending, follow and shake.
			Vector3 p = finalCameraTransformObject.transform.position + Vector3.forward * Time.deltaTime * m_DebugFlySpeed;
			finalCameraTransformObject.transform.position = p;
			return;
		}
		
		
		UpdateBlend();
		

		Vector3 desiredFinalCameraPosition = Vector3.zero;
		// Without a player racer, the follow point stays at the world origin.
		Vector3 playerTarget = Vector3.zero;
		Vector3 playerHeadPosition = Vector3.zero;

		MonsterMain player = Singleton<RaceManager>.Instance.GetPlayerRacer();
		if(player)
		{
			Vector3 targetPosition = player.GetCameraTargetPosition();
			playerHeadPosition = player.GetPlayerMonsterHeadPosition();
			
			if(player.monsterState ==  MonsterMain.MonsterState.RaceCrashed)
			{
				// After a crash, the follow point eases in by a factor that grows with
				// timeCrashed, so the camera lags and then catches up. For example, 0.02 * 5 * 2 =
				// 0.2 per frame.
				playerTargetPosition = Vector3.Slerp(playerTargetPosition, targetPosition, AdvancedTime.dtGame1 * player.timeCrashed * m_CrashedFollowSpeedMultiplier );
				playerTarget = playerTargetPosition;
			}
			else
			{
				// Outside a crash, the point is tracked exactly. It is still stored, so crash
				// easing starts from the last position.
				playerTargetPosition = targetPosition;
				playerTarget = targetPosition;
			}
		}

		if(activeCameraArea && !activeCameraArea.cameraFollowsPlayer)
		{
			// An area that does not follow the player anchors the camera at its controller's world
			// position.
			desiredFinalCameraPosition = activeCameraArea.monsterCameraController.transform.position;
		}
		else
		{
			desiredFinalCameraPosition = playerTarget;
		}
			
		

		finalCameraTransformObject.transform.position = blendCurrent.t.position + desiredFinalCameraPosition;
		
		finalCameraTransformObject.transform.rotation = blendCurrent.t.rotation;
		finalCameraCamera.fieldOfView = blendCurrent.fov;
		finalCameraCamera.nearClipPlane = blendCurrent.clipNear;
		finalCameraCamera.farClipPlane = blendCurrent.clipFar;
		
		// Shake is applied after the base pose, so its offset is in the camera's own axes.
		UpdateShake();

		for(int i = 0; i < screenshotCameraList.Count; i++)
		{
			screenshotCameraList[i].transform.parent.position = playerHeadPosition;
		}

	}
	
	public void ActivateCameraShake(GameObject shakeData)
	{		
		// The prefab itself is the key, so repeated calls with one prefab reuse a single instance.
		if(cameraShakes.ContainsKey(shakeData) == false)
		{
			GameObject o = Object.Instantiate(shakeData) as GameObject;
			cameraShakes.Add(shakeData, o);
		}
		
		GameObject go = cameraShakes[shakeData];
		
		if(go != null)
		{
			MonsterCameraShakeScript mcss = go.GetComponent<MonsterCameraShakeScript>();
			
			if(mcss)
			{
				// Only the most recently activated shake is applied by UpdateShake.
				activeCameraShake = go;
				mcss.Activate();
			}
		}
	}
	
	void UpdateShake()
	{
		if(activeCameraShake)
		{
			// The shake object's local offset is turned into the final camera's axes and added
			// each frame.
			Vector3 pos = finalCameraTransformObject.transform.TransformDirection(activeCameraShake.transform.localPosition);
			finalCameraTransformObject.transform.position = finalCameraTransformObject.transform.position + pos;
			
			finalCameraTransformObject.transform.rotation = finalCameraTransformObject.transform.rotation * activeCameraShake.transform.localRotation;
		}
	}
	
	
	public void ActivateCameraArea(MonsterCameraArea mca)
	{
		//note. all these cameracontroller needs to know is when to activate/deactivate
		
		//Deactivate the old camera area
		DeactivateCameraArea();
		
		//Set new camera area
		activeCameraArea = mca;

		//Deactivate the current camera
		DeactivateCurrentCamera();
		
		//Only use the active cameracontrollers from the chameraarea
		activeCameraController = mca.monsterCameraController;
		activeCameraController.Activate();
		InitCamBlend(activeCameraController);
		
		Singleton<RaceManager>.Instance.OnActivateCameraArea(mca);
	}
	
	public void DeactivateCameraArea()
	{
		// This does nothing unless the area has a controller. Otherwise it restores the list
		// controller at activeCameraControllerIndex, which must be a valid index.
		if(activeCameraArea && activeCameraArea.monsterCameraController) {
			activeCameraArea.monsterCameraController.Deactivate();
			Singleton<RaceManager>.Instance.OnDeactivateCameraArea(activeCameraArea);
			activeCameraArea = null;
			ActivateCurrentCamera();
		}
	}
	public void DeactivateCurrentCamera()
	{
		if(activeCameraController)
		{
			activeCameraController.Deactivate();
			activeCameraController = null;
		}
	}
	
	public bool m_DebugFlyCamera = false;
	public float m_DebugFlySpeed = 30.0f;
	
	public void ActivateDebugFlyCamera()
	{
		m_DebugFlyCamera = true;
		
		// Without a player racer, the previous fly speed is kept.
		if(Singleton<RaceManager>.Instance.GetPlayerRacer())
		{
			if(Singleton<RaceManager>.Instance.GetPlayerRacer().monsterMovement.finalHorizontalSpeed > 0.0f)
			{
				// The fly speed matches the player's horizontal speed, with 28 as the fallback
				// when the player isn't moving forward.
				m_DebugFlySpeed = Singleton<RaceManager>.Instance.GetPlayerRacer().monsterMovement.finalHorizontalSpeed;
			}
			else
			{
				m_DebugFlySpeed = 28.0f;
			}
			
		}
	}
	
	public void DeactivateDebugFlyCamera()
	{
		m_DebugFlyCamera = false;
	}
	
	public void InitCamBlend(MonsterCameraController mcc)
	{
		// New blend objects discard any blend in progress. Only blendCurrent is seeded, with the
		// controller camera's local pose and lens.
		blendStart = new CameraBlend();
		blendEnd = new CameraBlend();
		blendCurrent = new CameraBlend();
		
		blendCurrent.Set(mcc.camera);
	}
	
	public void ActivateCurrentCamera()
	{
		// The index must be within the list.
		activeCameraController = cameraControllerList[activeCameraControllerIndex];
		activeCameraController.Activate();
		InitCamBlend(activeCameraController);
	}
	
	public void DeactivateAll()
	{
		activeCameraController = null;
		
		for(int i = 0; i < cameraControllerList.Count; i++)
		{
			cameraControllerList[i].Deactivate();
		}
	}
	
	public void ActivateController(MonsterCameraController mcc)
	{
		
		DeactivateAll();
		
		activeCameraController = mcc;
		activeCameraController.Activate();
		InitCamBlend(activeCameraController);
	}
	
	public void Activate(){
		if(activeCameraControllerIndex < 0) {
			activeCameraControllerIndex = 0;
		}
		// With an empty list, no controller is active and the final camera's active state is left
		// as it is.
		if(cameraControllerList.Count == 0) {
			activeCameraController = null;
			return;
		}
		
		DeactivateAll();
		activeCameraController = cameraControllerList[activeCameraControllerIndex];
		// The blend is seeded from the controller's camera before the controller is activated.
		InitCamBlend(activeCameraController);
		activeCameraController.Activate();

		finalCameraCamera.gameObject.SetActive(true);
	}
	
	public void DeactivateMainPlayerCamera()
	{
		finalCameraCamera.gameObject.SetActive(false);
	}

	public void PreviousCameraController(){

		DeactivateCameraArea();

		activeCameraControllerIndex--;

		// Stepping back from index 0 wraps to the last controller: with three controllers, 0
		// becomes 2.
		if(activeCameraControllerIndex < 0) {
			activeCameraControllerIndex = cameraControllerList.Count - 1;
		}

		Activate();

	
	}
	
	public void NextCameraController(){

		DeactivateCameraArea();
		activeCameraControllerIndex++;

		// Stepping past the end wraps to 0.
		if(activeCameraControllerIndex >= cameraControllerList.Count) {
			activeCameraControllerIndex = 0;
		}
	
		Activate();
	}

	public MonsterCameraController GetActiveCameraController(){
		// This reads by index, so inside a camera area it can differ from activeCameraController.
		return cameraControllerList[activeCameraControllerIndex];
	}
	
	public void SetCameraFollowTarget(GameObject camfollow){
		for(int i = 0; i < cameraControllerList.Count; i++) {
			MonsterCameraController mcc = cameraControllerList[i];
			mcc.SetFollowTarget(camfollow);
		}
	}
	
	/// <summary>
	/// Activate runs first and again once an empty list has been filled from the scene.
	/// </summary>
	public void SetupCameraControllers() {
		Activate();

		// Without a player racer, the follow targets are left unchanged.
		MonsterMain player = Singleton<RaceManager>.Instance.GetPlayerRacer();
		if(player == null) {
			return;
		}
		
		if(cameraControllerList.Count == 0)
		{
			// The scene is searched only when no controllers were assigned, and Activate runs
			// again so one of the found controllers takes over.
			MonsterCameraController[] mccList = GameObject.FindObjectsOfType<MonsterCameraController>();
							
			cameraControllerList.AddRange(mccList);
			Activate();
		}

		for(int i = 0; i < cameraControllerList.Count; i++) {
			MonsterCameraController mcc = cameraControllerList[i];
			mcc.SetFollowTarget(player.gameObject);
		}
	}
		
	void UpdateCameraControllerSwitcher(){		
		// PageUp, or a fourth finger touching down, cycles forward. Only PageDown cycles back.
		if(Input.GetKeyDown(KeyCode.PageUp) ||
			(Input.touchCount > 3 && Input.GetTouch(3).phase == TouchPhase.Began)) {
			NextCameraController();
		} else if(Input.GetKeyDown(KeyCode.PageDown)) {
			PreviousCameraController();
		}
	}	
	
	// Use this for initialization
	void Start () {
		if(finalCameraTransformObject)
		{
			// The rendering camera stays off until Activate switches it on.
			finalCameraCamera = finalCameraTransformObject.GetComponentInChildren<Camera>();
			DeactivateMainPlayerCamera();
		}
	}
}
