/*
 * Lets the player pick a bike colour by touching or clicking a colour texture, and keeps that
 * colour in the active vehicle profile. While enabled it tracks the active vehicle, and each frame
 * of painting samples the texture at the pointer and previews the colour on the bike. BtnPaint and
 * Save write the colour to the profile and save it; Reset and disabling restore the stored colour.
 */
using UnityEngine;

public class MonsterColorPicker : Singleton <MonsterColorPicker> {
	private static OBRIFEN.VehicleProfile currentVehicle = null;

	public Texture2D colorPickerTexture;
	private UIWidget widget;

	private bool painting;
	
	public Color currentColor = Color.white;

	void Start() {
		widget = GetComponent<UIWidget>();
	}
	
	void Update() {
		bool touchingObj = MonsterInputManager.isDesktop ? Input.GetMouseButton(0) : Input.touchCount > 0;
		
		if (!touchingObj) {
			if (painting)
				painting = false;
			return;
		}
		
		// Painting starts only when the press begins over this widget, but it continues while the
		// press is held even if the pointer leaves the widget.
		if (!painting && UICamera.hoveredObject == gameObject)
			painting = true;
		
		if (painting) {
			Camera cam = UICamera.mainCamera;
			Vector2 touch = UICamera.lastTouchPosition;
			Vector2 botLeft = cam.WorldToScreenPoint(widget.worldCorners[0]);
			Vector2 topRight = cam.WorldToScreenPoint(widget.worldCorners[2]);
			Vector2 d = topRight - botLeft;
			
			Vector2 pos = touch - botLeft;
			
			// Scales the pointer to 0–1 across the widget; e.g. a touch 50 px right of the
			// bottom-left corner of a 200 px wide widget gives x = 0.25.
			pos = new Vector2(pos.x / d.x, pos.y / d.y);

			if(colorPickerTexture != null){
				currentColor = colorPickerTexture.GetPixelBilinear(pos.x, pos.y);
			} else {
				Debug.LogError("Missing color picker texture!");
			}
			
			BikeMenuManager.ChangeColorBike(currentColor);
		}
	}
	
	public void BtnPaint() {
		if (currentVehicle == null) {
			return;
		}

		currentVehicle.colorRed = currentColor;

		currentVehicle.colorName = "Custom";

		Singleton<MonsterProfileManager>.Instance.SaveProfile();
	}
	
	public void BtnReset() {
		Reset ();
	}
	
	public static void Reset(){
		if (currentVehicle == null) {
			return;
		}

		BikeMenuManager.ChangeColorBike(currentVehicle.colorRed);

		if(Singleton<MonsterColorPicker>.Instance){
			Singleton<MonsterColorPicker>.Instance.currentColor = currentVehicle.colorRed;
		}
	}

	public static void Save(){
		if(Singleton<MonsterColorPicker>.Instance){
			Save(Singleton<MonsterColorPicker>.Instance.currentColor);
		}
	}

	public static void Save(Color color){
		if(currentVehicle == null){
			return;
		}

		currentVehicle.colorRed = color;

		Singleton<MonsterProfileManager>.Instance.SaveProfile();
	}


	void OnEnable(){
		currentVehicle = Singleton <MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();

		currentColor = currentVehicle.colorRed;
	}

	void OnDisable(){

		Reset ();

		currentVehicle = null;
	}
}
