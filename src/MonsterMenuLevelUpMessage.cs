/*
 * Popup showing the player's next level and, if any stunt unlocks at that level, that stunt's name
 * and icon. Start registers this popup with MenuMainScript unless another one is already
 * registered. The OK button hides the popup and then asks RateUsManager to show its popup.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterMenuLevelUpMessage : MonoBehaviour {
	
	public UILabel levelText;
	
	public UIWidget stuntWidget;
	public UILabel stuntTitle;
	public UISprite stuntIcon;

	private int level;
	private List<MonsterStuntImporter.StuntElement> stunts = new List<MonsterStuntImporter.StuntElement>();

	private void Start() {
		if(Singleton<MenuMainScript>.Instance && Singleton<MenuMainScript>.Instance.levelUpMessage == null) {
			Singleton<MenuMainScript>.Instance.levelUpMessage = this;
		}
	}
	
	public void Activate(){
		gameObject.SetActive(true);
		
		//we show the next level. If the level has been gained we show what is possible to do right now.
		level = Singleton<MonsterProfileManager>.Instance.activeProfile.playerProgression.level + 1;
		string l = level.ToString(); 
		levelText.text = l;
		
		stunts = Singleton<GameManager>.Instance.stuntData.GetStuntListAtLevel( level );
		
		// Only the first stunt in the list is shown. The stunt widget is hidden when the list is
		// empty or any of the three stunt references is missing.
		if(stunts.Count > 0 && stuntWidget != null && stuntTitle != null && stuntIcon != null){
			stuntWidget.gameObject.SetActive(true);
			stuntTitle.text = MonsterUtility.Localize(stunts[0].UI_Name);
			stuntIcon.spriteName = stunts[0].Icon;
		} else if(stuntWidget) { stuntWidget.gameObject.SetActive(false); }
	}

    public void ButtonOkPressed() {
        gameObject.SetActive( false );
        Singleton<RateUsManager>.Instance.ShowRateUsPopup();
    }
}
