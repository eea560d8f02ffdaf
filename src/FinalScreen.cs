using UnityEngine;
using I2.Loc;


/// <summary>
/// Shown at the end of a tier; closing it moves the race list on to the next tier unless the
/// finished tier was the last.
/// </summary>
public class FinalScreen : MonoBehaviour {

	//Includes translation component to access and set the text.
	public I2.Loc.Localize m_Title;
	public I2.Loc.Localize m_Text;
	public I2.Loc.Localize m_Button;

	//Boolean to know if it was really the last therrefore loopbacking to first one
	private bool m_WasLastTier;

	//Called to activate the final screen
	public void Activate(int tier, bool islasttier)
	{
		//Activates it first
		gameObject.SetActive(true);
		m_WasLastTier = islasttier;

		//Gets the text to change
		if(islasttier)
		{
			//Only happens once, needs to be completely different
			m_Text.Term = "TierMap/loc_tier_final_finished";
			m_Button.Term = "Buttons/loc_btn_ok";
		}
		else
		{
			//Sets the term according to the tier
			string thetier = "TierMap/loc_tier_" + tier.ToString () + "_finished";
			m_Text.Term = thetier;

			// Each tier's text term is built from its number, e.g. tier 3 gives
			// "TierMap/loc_tier_3_finished".
			m_Button.Term = "TierMap/loc_tier_next_unlocked_button";
		}
	}

	//Button to go to next tier...is simulates the pressing of the button
	public void ToNextTier()
	{
		MenuRaceSelectionStateScript activeRaceList = Singleton<MenuMainScript>.Instance.menuScript[MenuMainScript.MenuState.RaceSelection] as MenuRaceSelectionStateScript;
		if(activeRaceList)
		{
			activeRaceList.NextTierButton();
		}
	}

	//Called while closing
	public void ShutDown()
	{
		gameObject.SetActive(false);
		// After the last tier there is no next tier to advance to, so closing only hides the
		// screen.
		if(!m_WasLastTier)
			ToNextTier();
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
