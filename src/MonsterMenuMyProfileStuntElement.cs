/*
 * Displays one stunt in the profile list. It shows the stunt's icon and title when GameManager's
 * stunt data reports the stunt unlocked, and a lock display otherwise. The screen calls Initialize
 * once when it creates the row, and OnEnable repeats the call with the stored stunt, so the lock
 * state is read again each time the row becomes active.
 */
using UnityEngine;

/// <summary>
/// Monster menu profile stunt display.
/// </summary>
public class MonsterMenuMyProfileStuntElement : MonoBehaviour
{
    public I2.Loc.Localize titleText;
    public UISprite unlockedSprite;
    public GameObject lockedDisplay;

    [ContextMenu("Validate")]
    public bool Validate()
    {
        bool valid = true;

        if (titleText == null)
        {
            Utility.EditorMessage(gameObject, "Title not linked", "Link title label in stunt dispaly element!", true);
            valid = false;
        }

        if (unlockedSprite == null)
        {
            Utility.EditorMessage(gameObject, "Unlocked sprite not linked", "Link unlocked sprite in stunt display element!", true);
            valid = false;
        }

        if (lockedDisplay == null)
        {
            Utility.EditorMessage(gameObject, "Lock not linked", "Link lock gameobject in stunt display element!", true);
            valid = false;
        }

        return valid;
    }

    /// <summary>
    /// Stored so that OnEnable can refresh the row; null until Initialize runs.
    /// </summary>
    private MonsterStuntImporter.StuntElement stunt;

    #region Init

    public void Initialize(MonsterStuntImporter.StuntElement stunt)
    {
        this.stunt = stunt;

        // A null stunt hides the row, so a row enabled before Initialize has stored a stunt hides
        // itself from OnEnable.
        if (stunt == null)
        {
            gameObject.SetActive(false);
            return;
        }

        gameObject.SetActive(true);

        // Term and icon are set even for a locked stunt, so unlocking only needs the visibility
        // toggles below.
        titleText.Term = stunt.UI_Name;
        unlockedSprite.spriteName = stunt.Icon;

        if (Singleton<GameManager>.Instance.stuntData.IsStuntUnlocked(stunt.Name))
        {
            unlockedSprite.gameObject.SetActive(true);
            lockedDisplay.SetActive(false);
            titleText.gameObject.SetActive(true);
        }
        else
        {
            unlockedSprite.gameObject.SetActive(false);
            lockedDisplay.SetActive(true);
            titleText.gameObject.SetActive(false);
        }
    }

    #endregion

    #region Monobehavior

    private void OnEnable()
    {
        Initialize(stunt);
    }

    #endregion
}
