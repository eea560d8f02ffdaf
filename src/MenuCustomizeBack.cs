/*
 * Activate shows a platform-specific back-button tutorial hint. Once active, Update counts frame
 * time, and after 7.5 seconds it closes both hint ids.
 */
using UnityEngine;

public class MenuCustomizeBack : MonoBehaviour 
{
	private bool isActive = false;
	private float hideTimer = 0f;

	public void Activate() 
	{
		if (Application.platform != RuntimePlatform.Android)
		{
			TutorialManager.ActivateTutorial("THCustomizeBack");
			isActive = true;
		}
		else
		{
			TutorialManager.ActivateTutorial("THCustomizeAndroidBack");
			isActive = true;			
		}
	}
	void Start () 
	{
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isActive)
		{
			// Both ids are closed because either one may be showing. isActive is never cleared, so
			// the close calls repeat every frame after the time is reached.
			if(hideTimer >= 7.5f)
			{				
				TutorialManager.DeactivateTutorial("THCustomizeBack");
				TutorialManager.DeactivateTutorial("THCustomizeAndroidBack");			
				return;
			}
			else
			{
				hideTimer += Time.deltaTime;
			}
		}
	}
}
