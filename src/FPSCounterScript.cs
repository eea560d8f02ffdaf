/*
 * Shows the average frame rate, averaged over `updateInterval`, in the attached GUIText, colored
 * red below 10, yellow below 30 and green otherwise. The object turns itself off in non-debug
 * builds, and the script disables itself when no GUIText is present.
 */
using UnityEngine;

public class FPSCounterScript : Singleton<FPSCounterScript>
{
	private float accum; // FPS accumulated over the interval
	
	private int frames; // Frames drawn over the interval
	
	private float timeleft; // Left time for current interval
	
	public float updateInterval = 0.5f;
	
	public float fps;
	
	void  Start()
	{
		if(this.guiText == null)
		{
			Debug.Log("UtilityFramesPerSecond needs a GUIText component!");
			enabled = false;
			return;
		}
		timeleft = updateInterval;
		
		if (!Debug.isDebugBuild)
		{
			gameObject.SetActive(false);
		}
	}
	
	void  Update()
	{
		timeleft -= Time.deltaTime;
		// Sums per-frame rates. For example, 30 frames at 1/60 s with timeScale 1 sum to 1800, so
		// fps is 1800/30 = 60.
		accum += Time.timeScale / Time.deltaTime;
		++frames;
		if( timeleft <= 0.0 )
		{
			fps = accum/frames;
			string format = System.String.Format("{0:F2} FPS",fps);
			this.guiText.text = format;
			
			if(fps < 10)
				this.guiText.color = Color.red;
			else 
				if(fps < 30)
				this.guiText.color = Color.yellow;
			else
				this.guiText.color = Color.green;
			
			// Resets the window so each reading covers only the latest interval.
			timeleft = updateInterval;
			accum = 0.0f;
			frames = 0;
		}
	}
}
