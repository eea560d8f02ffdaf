/*
 * Tutorial pop-up. _Activate fills the portrait, speaker name, text and title and sets one
 * optional shutdown callback. Open pauses the game, shows the panel, optionally schedules ShutDown
 * after shutdownCountDown seconds and runs onOpen. ShutDown clears the tutorial flags, resumes the
 * game, hides the panel and then runs onShutDown.
 */
using UnityEngine;
using System.Collections.Generic;

public class TutorialWidget : MonoBehaviour
{
    public float shutdownCountDown = 0;

    public GameObject btn01;
    public GameObject bnt02;

    public UISprite sprite;
    public UILabel spriteText;
    public UILabel tutorialText;
    public UILabel tutorialTitle;
    
    public List<EventDelegate> onOpen = new List< EventDelegate>();
    public List<EventDelegate> onShutDown = new List<EventDelegate>();

    /// <summary>
    /// Call this before Open; all fields are optional, and a missing widget is simply skipped.
    /// </summary>
    public void _Activate(string spriteName, string textLocalization, string titleLocalization, MonoBehaviour scriptTarget, string functionName)
    {
        // Only the callback given here survives, so callbacks from earlier tutorials never fire
        // again.
        onShutDown.Clear();

        // Character portrait
        if (sprite)
        {
            sprite.spriteName = spriteName;

            // That name based script shit again...
            if (spriteName == "Motivator01")
                spriteText.text = MonsterUtility.Localize("Tutorial/loc_tut_raceofficial_name");
            else if (spriteName == "Motivator02")
                spriteText.text = MonsterUtility.Localize("Tutorial/loc_tut_agent_name");
            else if (spriteName == "Motivator03")
                spriteText.text = MonsterUtility.Localize("Tutorial/loc_tut_mechanic_name");
            else if (spriteName == "Motivator04")
                spriteText.text = MonsterUtility.Localize("Tutorial/loc_tut_deliveryguy_name");
        }

        // Text
        if (tutorialText)
        {
            tutorialText.text = MonsterUtility.Localize(textLocalization);

            if (textLocalization == "Tutorial/loc_tut_upgrademenu_text")
            {
                // For the upgrade menu, a playerPos of 0 swaps in the win text; otherwise the
                // regular text is kept.
                if (Singleton<RaceManager>.Instance.raceSessionStats.playerPos == 0)
                    tutorialText.text = MonsterUtility.Localize("Tutorial/loc_tut_upgrademenu_win_text");
                else
                    tutorialText.text = MonsterUtility.Localize("Tutorial/loc_tut_upgrademenu_text");
            }
        }
            
        // Title
        if (tutorialTitle)
        {
            tutorialTitle.text = MonsterUtility.Localize(titleLocalization);
        }

        // Additionnal delegate if needed
        if (scriptTarget != null && functionName != null)
        {
            onShutDown.Add(new EventDelegate(scriptTarget, functionName));
        }
    }

    public void ShutDown()
    {
        // Guards against double calls, such as the scheduled Invoke firing after a manual close.
        if (!this.gameObject.activeSelf) return;

        if (Singleton<TutorialManager>.Instance.startPause)
        {
            Singleton<TutorialManager>.Instance.startPause = false;
        }

        Singleton<TutorialManager>.Instance.tutorialWindow = false;
        Singleton<GameManager>.Instance.ResumeGame();
        // The panel is hidden before the callbacks run, so a callback may reopen a tutorial
        // through Open.
        this.gameObject.SetActive(false);

        for (int i = 0; i < onShutDown.Count; i++)
            onShutDown[i].Execute();
    }

    public void Open()
    {
        // Returns early when already shown, so the game is not paused twice and onOpen does not
        // rerun.
        if (this.gameObject.activeSelf == true) return;
        Singleton<GameManager>.Instance.PauseGame();

        this.gameObject.SetActive(true);

        // A countdown of 0 or less leaves the widget open until ShutDown is called.
        if (shutdownCountDown > 0)
            this.Invoke("ShutDown", shutdownCountDown);

        for (int i = 0; i < onOpen.Count; i++)
            onOpen[i].Execute();
    }
}
