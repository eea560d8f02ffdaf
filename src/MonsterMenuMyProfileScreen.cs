/*
 * Drives the profile screen. On Start it validates its child widgets, then builds one stunt row
 * for each entry in the game's stunt dictionary under a UITable. Each Activate refreshes the stat
 * rows from the active profile. Validate must run before InitializeStuntElements, because it finds
 * the stunt table and scroll view that the rows and the scroll reset depend on.
 * InitializeStuntElements raises a flag that Update consumes to clamp and reset the scroll view
 * after the table is laid out; Update also builds the rows if stuntsInitialized is still false.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Monster menu my profile screen.
/// </summary>
public class MonsterMenuMyProfileScreen : MonoBehaviour
{
    public GameObject stuntElementPrefab;
    private UITable stuntTable;
    private UIScrollView m_ScrollView;
    public UIButton m_AchievementsButton;

    /// <summary>
    /// The integer value of each member is used as an index, both into the newvalues array in
    /// Activate and into each stat element's sprite list, so the order matters; eLast marks the end
    /// and is not a stat.
    /// </summary>
    public enum EStatType
    {
        eLifetimeCash,
        eLifetimeGems,
        eTotalWins,
        eDistance,
        eStuntsUnlocked,
        eLast,
    }

    public List<MonsterMenuMyProfileStatElement> statElements = new List<MonsterMenuMyProfileStatElement>();

    [HideInInspector]
    public List<MonsterMenuMyProfileStuntElement> stuntElements = new List<MonsterMenuMyProfileStuntElement>();

    [ContextMenu("Validate")]
    public bool Validate()
    {
        bool valid = true;

        // Stat elements
        MonsterMenuMyProfileStatElement[] newElements = GetComponentsInChildren<MonsterMenuMyProfileStatElement>(true);
        // The list is rebuilt from the hierarchy, inactive children included, so list position
        // follows sibling order, and Activate shows stat N on the Nth child found.
        statElements.Clear();
        
        if (newElements.Length == 0) 
        {
            Utility.EditorMessage(gameObject, "Stat elements not found!", "My profile stat element scripts not found!", true);
            valid = false;
        } 
        else 
        {
            statElements.AddRange(newElements);
        }

        // Stunt elements
        if (stuntElementPrefab == null) 
        {
            valid = false;
            Utility.EditorMessage(gameObject, "Link stunt element!", "My profile stunt element prefab not linked", true);
        }

        // Stunt table
        stuntTable = GetComponentInChildren<UITable>();
        if (stuntTable == null) 
        {
            Utility.EditorMessage(gameObject, "Table script not found!", "My profile does not have a stunt table!", true);
            valid = false;
        }

        // scroll view
        m_ScrollView = GetComponentInChildren<UIScrollView>();
        if (m_ScrollView == null) 
        {
            Utility.EditorMessage(gameObject, "m_ScrollView script not found!", "My profile does not have a m_ScrollView!", true);
            valid = false;
        }

        // Every check runs without returning early, so all missing links are reported in one pass;
        // the result is false if any check failed.
        return valid;
    }

    MonsterMenuMyProfileStuntElement CreateStuntElement(MonsterStuntImporter.StuntElement stunt)
    {
        GameObject go = Instantiate(stuntElementPrefab) as GameObject;

        // Setting transform.parent keeps world-space values, so local scale and position are
        // written again after reparenting.
        go.transform.parent = stuntTable.transform;
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.one;

        MonsterMenuMyProfileStuntElement script = go.GetComponent<MonsterMenuMyProfileStuntElement>();
        script.Initialize(stunt);        
        return script;
    }

    public bool stuntsInitialized = false;

    private bool m_ResetScrollView=false;

    public void InitializeStuntElements()
    {
        // Set first so that Update does not build the rows a second time.
        stuntsInitialized = true;

        // Rows are created in the dictionary's enumeration order.
        foreach (KeyValuePair<string, MonsterStuntImporter.StuntElement> pair in Singleton<GameManager>.Instance.stuntData.stuntDictionary)
        {
            MonsterStuntImporter.StuntElement stunt = pair.Value;
            CreateStuntElement(stunt);
        }

        // Reposition lays out the newly added rows; the scroll reset is deferred to Update through
        // m_ResetScrollView.
        stuntTable.Reposition();

        m_ResetScrollView = true;
    }

    #region Monobehaviour

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }

    public void Activate()
    {
        gameObject.SetActive(true);

        // The button is looked up lazily under a child named "Achievements", first on that child
        // itself and then on its descendants.
        if (m_AchievementsButton == null)
        {
            Transform t = Utility.FindChild(transform, "Achievements");
            m_AchievementsButton = t.GetComponent<UIButton>();
            if (m_AchievementsButton == null)
            {
                m_AchievementsButton = t.GetComponentInChildren<UIButton>();
            }
        }

        if (m_AchievementsButton)
        {
            MonsterUtility.RemoveAllAddDelegateOnce(m_AchievementsButton.onClick, Singleton<AchievementsManager>.Instance, "TriggerValidateAndOpen");
			
			if (Singleton<GameManager>.Instance.m_AmazonBuild)
			{
				// Hides the button's parent object rather than the button alone when this
				// GameManager build flag is set.
				m_AchievementsButton.gameObject.transform.parent.gameObject.SetActive(false);
			}
        }


        // Entries must follow EStatType order. Distance is metersDriven divided by 1000 and then
        // truncated by the long cast, so 2750 m shows as 2.
        long[] newvalues = 
        {
            Singleton<MonsterProfileManager>.Instance.activeProfile.economy.lifeTimeCashEarned,
            Singleton<MonsterProfileManager>.Instance.activeProfile.economy.lifeTimePremiumCashEarned,
            (long)Singleton<MonsterProfileManager>.Instance.activeProfile.statistics.raceWon,
            (long)(Singleton<MonsterProfileManager>.Instance.activeProfile.statistics.metersDriven/1000.0f),
            Singleton<GameManager>.Instance.stuntData.GetUnlockedStuntIndexList().Count
        };

        for (int iter=0;iter<statElements.Count;iter++)
        {
            MonsterMenuMyProfileStatElement element = statElements[iter];
            // -1 means no maximum. Only the stunts-unlocked row gets the total stunt count, which
            // shows as, for example, "12/40".
            int statmax = -1;

            if (iter == (int)EStatType.eStuntsUnlocked)
            {
                statmax = Singleton<GameManager>.Instance.stuntData.stuntDictionary.Count;
            }

            element.Initialize((EStatType)iter, newvalues[iter], statmax);
        }
    }

    void Start()
    {
        Validate();

        InitializeStuntElements();
    }
 
	void Update () 
    {
        if (!stuntsInitialized)
        {
            InitializeStuntElements();
        }

        // This runs in Update, after the rows have been built and repositioned, so the scroll view
        // is clamped against the final table bounds.
        if( m_ResetScrollView )
        {
            m_ResetScrollView = false;

            m_ScrollView.RestrictWithinBounds(true,true,true);
            m_ScrollView.ResetPosition();
        }
	}

    #endregion
}
