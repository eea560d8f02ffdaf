/*
 * Difficulty button that swaps its sprite between the selected and deselected sprite names.
 * Validate runs at Start and from the context menu. It reports unset sprite names and fills in
 * buttonSprite from the same GameObject if none is linked.
 */
using UnityEngine;

public class MonsterMenuTrainingDifficultySelectButton : MonoBehaviour {

    public UISprite buttonSprite;

    [HideInInspector]
    public string trackType = string.Empty;

	public string deselectedButtonSpriteName = string.Empty;
	public string selectedButtonSpriteName = string.Empty;

	[ContextMenu("Validate")]
	public bool Validate() {
		bool good = true;

		if(string.IsNullOrEmpty(deselectedButtonSpriteName)) {
			Utility.EditorMessage(gameObject,"Set deselected button sprite!", "Enter sprite name for deselected state!");
			good = false;
		}

		if(string.IsNullOrEmpty(selectedButtonSpriteName)) {
			Utility.EditorMessage(gameObject,"Set selected button sprite!", "Enter sprite name for selected state!");
			good = false;
		}

        if (buttonSprite == null)
        {
            buttonSprite = GetComponent<UISprite>();
        }

        // A missing sprite is reported here but does not make Validate return false.
        if (buttonSprite == null)
        {
            Utility.EditorMessage(gameObject, "Button sprite not found!", "UISprite not found on difficulty select button!");
        }

		return good;
	}

	/// <summary>
	/// Relies on buttonSprite being set, either linked in the Inspector or found by Validate at
	/// Start.
	/// </summary>
	public void SetSelected(bool selected) {
		if(selected) {
			buttonSprite.spriteName = selectedButtonSpriteName;
		} else {
			buttonSprite.spriteName = deselectedButtonSpriteName;
		}
	}

	private void Start() {
		Validate();
	}
	
	private void Update() {
	}
}
