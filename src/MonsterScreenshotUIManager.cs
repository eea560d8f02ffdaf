/*
 * Shows the screenshots taken during a race as thumbnails once the race state is past Race, and
 * lets the player open one full screen and save it. Each frame the thumbnail textures are copied
 * by index from the screenshot manager's list, so displayingIdx is also the index passed to
 * SaveSessionScreenshot. Clicking a thumbnail that has a texture opens it, and clicking the
 * full-screen image closes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterScreenshotUIManager : MonoBehaviour 
{
	public GameObject screenshotGroup;
	public List<UITexture> screenshotUITexture;

	public bool displayingScreenshot = false;
	public int displayingIdx = -1;

	public UITexture fullScreenUITexture;

	// Use this for initialization
	void Start () 
	{
		CloseFullScreenScreenshot();
	}

	void DisplayFullScreenScreenshot(UITexture tex)
	{	

		int idx = - 1;
		for (int i = 0; i < screenshotUITexture.Count; ++i)
		{
			if (screenshotUITexture[i] == tex)
			{
				idx = i;
				break;
			}
		}

		if (idx < 0)
		{
			return;
		}

		displayingIdx = idx;

		fullScreenUITexture.mainTexture = tex.mainTexture;
		fullScreenUITexture.gameObject.SetActive(true);
		screenshotGroup.SetActive(false);
		displayingScreenshot = true;
	}

	void CloseFullScreenScreenshot()
	{
		displayingScreenshot = false;
		displayingIdx = -1;

		fullScreenUITexture.mainTexture = null;
		fullScreenUITexture.gameObject.SetActive(false);	
		screenshotGroup.SetActive(true);
	}

	public void OnSaveButtonClick()
	{
		// displayingIdx is -1 whenever no screenshot is open, so nothing is saved then.
		if (displayingIdx > -1)
		{
			Singleton<ScreenshotManager>.Instance.SaveSessionScreenshot(displayingIdx);
		}
	}

	public void OnScreenshotClick(UITexture tex)
	{
		if (tex.mainTexture != null)
		{
			DisplayFullScreenScreenshot(tex);
		}
	}

	public void OnFullScreenScreenshotClick()
	{
		CloseFullScreenScreenshot();
	}

	void HackDeleteOverflow()
	{
		// If the manager holds more screenshots than there are thumbnails, randomly chosen ones
		// are removed from its list until the counts match. For example, 7 screenshots against 5
		// thumbnails removes two.
		int diff = Singleton<ScreenshotManager>.Instance.screenshotList.Count - screenshotUITexture.Count;
		if (diff > 0)
		{
			for(int i = 0; i < diff; ++i)
			{
				Singleton<ScreenshotManager>.Instance.screenshotList.RemoveAt(Random.Range(0, Singleton<ScreenshotManager>.Instance.screenshotList.Count));
			}
		}
	}

	// Update is called once per frame
	void Update () 
	{
		// Thumbnails are shown only in race states after Race.
		if (Singleton<RaceManager>.Instance.raceState > RaceManager.RaceState.Race)
		{
			HackDeleteOverflow();
			if (!displayingScreenshot)
			{
				screenshotGroup.SetActive(true);
			}
			for (int i = 0; i < screenshotUITexture.Count; ++i)
			{
				int count = Singleton<ScreenshotManager>.Instance.screenshotList.Count;
				if (i < count)
				{
					screenshotUITexture[i].mainTexture = Singleton<ScreenshotManager>.Instance.screenshotList[i];
				}
				else
				{
					screenshotUITexture[i].mainTexture = null;
				}
			}
		}
		else
		{
			screenshotGroup.SetActive(false);
		}
	}
}
