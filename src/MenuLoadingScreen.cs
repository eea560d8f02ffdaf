using UnityEngine;

public class MenuLoadingScreen : MonoBehaviour
{
    public GameObject loadingScreenObject;
    public UIWidget widget;
    public UITweener tween;

    // Localization
    public I2.Loc.Localize localize;
    public I2.Loc.LanguageSource languageSource;

    private I2.Loc.TermData randomHint = null;

    public bool firstActivate = true;

    public void RandomHint()
    {
        // Lazy load localize.
        if (localize == null)
        {
			Transform child = Utility.FindChild( loadingScreenObject.transform, "Text" );
			if ( child )
			{
				localize = child.GetComponent<I2.Loc.Localize>();
			}
        }
		
		// Hide the text object until the first activate is completed.
		if ( firstActivate )
		{
			// The first call only hides the hint text; hints appear from the second activation on.
			firstActivate = false;
			
			// Hide the text.
			if ( localize )
			{
				localize.transform.parent.gameObject.SetActive(false);
			}
			return;
		}
		else
		{
			if ( localize )
			{
				localize.transform.parent.gameObject.SetActive(true);
			}
		}

        if (localize == null)
        {
            return;
        }

        // Pick one hint.
        int random = Random.Range(1, 13);

        // Get the corresponding hint term.
        string term = null;
        // Numbers below 10 are padded to two digits: 7 gives loc_hint_07, 12 gives loc_hint_12.
        if (random < 10)
        {
            term = "Hints/loc_hint_0" + random.ToString();
        }
        else
        {
            term = "Hints/loc_hint_" + random.ToString();
        }
        localize.Term = term;
    }

    public void Activate()
    {
        // Pick a random hint to display.
        RandomHint();

        // Activate.
        loadingScreenObject.SetActive(true);
        // Full alpha makes the screen visible at once, without waiting for a fade.
        widget.alpha = 1.0f;

        // Reset the fade in tween.
        if (tween)
        {
            tween.ResetToBeginning();
        }
    }

    public void Deactivate()
    {
        if (tween)
        {
            // Fade out only if the tween is done with its previous direction (fade in).
            if (tween.enabled)
                return;

            tween.enabled = true;
            tween.ResetToBeginning();
            tween.PlayForward();
        }
    }

    public void OnFadeOut()
    {
        loadingScreenObject.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
        // Lazy initialize
        if (!widget)
        {
            widget = loadingScreenObject.GetComponent<UIWidget>();
        }
        if (!tween)
        {
            tween = loadingScreenObject.GetComponent<UITweener>();
        }

        // The screen starts hidden until Activate is called.
        loadingScreenObject.SetActive(false);
    }

    // Update is called once per frame
    void Update()
    {
    }
}
