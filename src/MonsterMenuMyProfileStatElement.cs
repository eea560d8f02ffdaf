/*
 * Shows one profile statistic. Validate collects the icon sprites under spriteGroup. Initialize,
 * called by the profile screen with a stat type, a value and an optional maximum, writes the value
 * text, picks a localisation term and leaves active only the sprite whose index equals the stat
 * type. ShowLeaderboard later uses the stored type to prepare and open the matching leaderboard
 * screen.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Monster menu profile stat display.
/// </summary>
public class MonsterMenuMyProfileStatElement : MonoBehaviour
{	
    /// <summary>
    /// Written by Initialize and read by ShowLeaderboard.
    /// </summary>
    public MonsterMenuMyProfileScreen.EStatType type;

    public GameObject spriteGroup;
    public I2.Loc.Localize titleText;
    public UILabel valueLabel;
    /// <summary>
    /// Indexed by stat type in Initialize, so the child sprites under spriteGroup must follow
    /// EStatType order.
    /// </summary>
    public List<UISprite> spriteList = new List<UISprite>();

    [ContextMenu("Validate")]
    public bool Validate () 
    {
        bool valid = true;

        if (titleText == null) 
        {
            Utility.EditorMessage(gameObject, "Title not linked", "Link title label in stat dispaly element!", true);
            valid = false;
        }

        if (valueLabel == null) 
        {
            Utility.EditorMessage(gameObject, "Value label not linked", "Link value (number) label in stat dispaly element!", true);
            valid = false;
        }

        if (spriteGroup == null) 
        {
            Utility.EditorMessage(gameObject, "Sprite group not linked", "Link sprite group (with all the different sprite types for stats)", true);
            valid = false;
            // Returns at once because no sprites can be collected without the group; the title and
            // value checks above have already reported.
            return false;
        }

        // Inactive sprites are included, because all but one are hidden at any time.
        UISprite[] sprites = spriteGroup.transform.GetComponentsInChildren<UISprite>(true);
        spriteList.Clear();
        spriteList.AddRange(sprites);

        return valid;
    }

    public void Initialize(MonsterMenuMyProfileScreen.EStatType newtype, long value, int max) 
    {
        type = newtype;

        string str = value.ToString();
        // A max of -1 leaves out the suffix; value 12 with max 40 gives "12/40".
        if( max > -1 )
        {
            str += "/" + max.ToString();
        }

        if( valueLabel )
        {
            valueLabel.text = str;
        }

        // Set text
        switch (type) 
        {
            case MonsterMenuMyProfileScreen.EStatType.eLifetimeCash:
                titleText.Term = "MyProfile/loc_cash";
	            break;
	        case MonsterMenuMyProfileScreen.EStatType.eLifetimeGems:
                titleText.Term = "MyProfile/loc_gems";
	            break;
	        case MonsterMenuMyProfileScreen.EStatType.eTotalWins:
                titleText.Term = "MyProfile/loc_wins";
	            break;
	        case MonsterMenuMyProfileScreen.EStatType.eDistance:
                titleText.Term = "MyProfile/loc_distance";

                if (valueLabel) 
                {
                    // Distance replaces the label with a " K" suffix, so a value of 3 shows as "3
                    // K".
                    valueLabel.text = str + " K";
                }
	            break;
	        case MonsterMenuMyProfileScreen.EStatType.eStuntsUnlocked:
                titleText.Term = "MyProfile/loc_stuntsunlocked";
                break;
        }
        
        // Set sprite
        for (int iter = 0; iter < spriteList.Count; iter++) 
        {
            // The sprite is chosen by list position: exactly one is active when the list has more
            // entries than the type's index, and otherwise all are hidden.
            if (iter == (int)newtype) 
            {
                spriteList[iter].gameObject.SetActive(true);
            } 
            else 
            {
                spriteList[iter].gameObject.SetActive(false);
            }            
        }
    }	

    /// <summary>
    /// Shows the leaderboard.
    /// </summary>
    public void ShowLeaderboard()
    {
        switch (type) 
        {
            case MonsterMenuMyProfileScreen.EStatType.eLifetimeCash:
                // Each case passes a leaderboard id and the current title term; eStuntsUnlocked
                // has no case, so ShowLeaderboard does nothing for it.
                Singleton<RaceLeaderboard>.Instance.profileLeaderboardScreen.Prepare("ProfileTotalCash",titleText.Term,false);
                // The prepared screen's openClose is handed to
                // TELRONEXManager.TriggerValidateAndOpen instead of being opened directly.
                Singleton<TELRONEXManager>.Instance.TriggerValidateAndOpen(Singleton<RaceLeaderboard>.Instance.profileLeaderboardScreen.openClose, null);
                break;

            case MonsterMenuMyProfileScreen.EStatType.eLifetimeGems:
                Singleton<RaceLeaderboard>.Instance.profileLeaderboardScreen.Prepare("ProfileTotalGold",titleText.Term,false);
                Singleton<TELRONEXManager>.Instance.TriggerValidateAndOpen(Singleton<RaceLeaderboard>.Instance.profileLeaderboardScreen.openClose, null);
                break;

            case MonsterMenuMyProfileScreen.EStatType.eTotalWins:
                Singleton<RaceLeaderboard>.Instance.profileLeaderboardScreen.Prepare("ProfileTotalWins",titleText.Term,false);
                Singleton<TELRONEXManager>.Instance.TriggerValidateAndOpen(Singleton<RaceLeaderboard>.Instance.profileLeaderboardScreen.openClose, null);
                break;

            case MonsterMenuMyProfileScreen.EStatType.eDistance:
                Singleton<RaceLeaderboard>.Instance.profileLeaderboardScreen.Prepare("ProfileTotalDistance",titleText.Term,false);
                Singleton<TELRONEXManager>.Instance.TriggerValidateAndOpen(Singleton<RaceLeaderboard>.Instance.profileLeaderboardScreen.openClose, null);
                break;
        }
    }
}
