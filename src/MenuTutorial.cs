/*
 * Makes one button act as Play while the active profile's tutorial mode is on and as Garage
 * otherwise: Update relabels it each frame with texts localized on enable, and OnPressed starts
 * the tutorial or passes the press on.
 */
using UnityEngine;

public class MenuTutorial : MonoBehaviour {

	public MenuButtonBaseScript buttonBaseScript;
	public UILabel buttonLabel;

	private string m_TextPlay;
	private string m_TextGarage;

	void OnEnable(){

		m_TextPlay = MonsterUtility.Localize("Buttons/loc_btn_play");
		m_TextGarage = MonsterUtility.Localize("Menus/loc_men_garage");


	}

	public void Update(){
	
		if(Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive){
			buttonLabel.text = m_TextPlay;
		} else {
			buttonLabel.text = m_TextGarage;
		}
	
	
	}
	
	public void OnPressed(){
	
		if(Singleton<MonsterProfileManager>.Instance.activeProfile.tutorialProgression.tutorialModeActive){
			Singleton<GameManager>.Instance.StartTutorial();
		} else {
			buttonBaseScript.OnPressed();
		}
	}
}
