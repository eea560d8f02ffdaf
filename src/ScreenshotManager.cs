/*
 * Renders a camera into an off-screen RenderTexture and reads the result back into a Texture2D,
 * optionally keeping it in a session list that can later be saved to the Android gallery.
 * TakeScreenshot stores the camera and flags in fields and starts a coroutine that reads them
 * afterwards, and _ssinprogress stays true until the coroutine ends. ValidateRT recreates the
 * render texture when it is missing or its size differs, and once forceDisable is set it always
 * fails.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ScreenshotManager : Singleton<ScreenshotManager>
{
	public bool forceDisable = false;
	
	public KeyCode hotkey = KeyCode.F12;
	public string folder;
	public int screenshotWidth = 1920;
	public int screenshotHeight = 1080;
	public bool saveInAssetsFolder = false;
	
	[HideInInspector]
	public List<Texture2D> screenshotList = new List<Texture2D>();
	
	RenderTexture rt;
	Camera _camera;
	bool _disablecam;
	bool _addtosession;
	
	bool _ssinprogress = false;
	
	public string ScreenShotName(int width, int height)
	{
		// For 1920 by 1080 this yields screen_1920x1080_ followed by the local time as
		// year-month-day_hour-minute-second, then .png.
		return string.Format("screen_{0}x{1}_{2}.png", 
		                     width, height, 
		                     System.DateTime.Now.ToString("yyyy-MM-dd_HH-mm-ss"));
	}
	
	public void InitializeForDevice()
	{
		screenshotWidth = Screen.width;
		screenshotHeight = Screen.height;
		
		if (!ValidateRT())
		{
			// A failed render texture at this point turns capture off.
			forceDisable = true;
		}
	}
	
	bool ValidatePath(string s)
	{
		if (!Directory.Exists(s)) 
		{
			Directory.CreateDirectory(s);
		}
		
		if (!Directory.Exists(s)) 
		{
			Debug.LogError("Screenshot directory can't be created! "+s);
			return false;
		}
		else
		{
			return true;
		}	
	}
	
	public void SaveScreenshot(Texture2D tex)
	{
		AndroidCamera.instance.SaveImageToGalalry(tex, "Screenshot");
	}
	
	bool ValidateRT()
	{
		if (forceDisable)
			return false;
		
		if (rt == null || !rt.IsCreated() 
		    || (rt.IsCreated() && (rt.width != screenshotWidth || rt.height != screenshotHeight)))
		{
			rt = new RenderTexture(screenshotWidth, screenshotHeight, 24);
			rt.Create();
		}
		
		if (rt == null || (rt!=null && !rt.IsCreated()))
		{
			Debug.LogError("RT not created!");
			return false;
		}
		else
		{
			return true;
		}
	}
	
	IEnumerator _TakeScreenshot()
	{
		if (!ValidateRT())
		{
			_ssinprogress = false;
			yield break;
		}
		
		// Rendering waits for the end of the frame, and ReadPixels runs two frames after Render.
		yield return new WaitForEndOfFrame();
		
		_camera.targetTexture = rt;
		Texture2D screenShotTexture = new Texture2D(screenshotWidth, screenshotHeight, TextureFormat.RGB24, false);
		_camera.Render();
		yield return null;
		yield return null;
		
        // ReadPixels copies from RenderTexture.active, so rt must be made active first; both are
        // reset afterwards so the camera draws to the screen again.
        RenderTexture.active = rt;
		screenShotTexture.ReadPixels(new Rect(0, 0, screenshotWidth, screenshotHeight), 0, 0);
        screenShotTexture.Apply();
		
        _camera.targetTexture = null;
		RenderTexture.active = null;
		
		// These flags hold whatever the latest TakeScreenshot call stored.
		if (_disablecam) _camera.enabled = false;
		if (_addtosession) screenshotList.Add(screenShotTexture);

		_ssinprogress = false;
	}
	
	public void TakeScreenshot(Camera targetcam, bool disablecam, bool addtosession)
	{
		_camera = targetcam;
		_disablecam = disablecam;
		_addtosession = addtosession;
		_ssinprogress = true;
		StartCoroutine(_TakeScreenshot());
	}
	
	public void SaveAllScreenshots()
	{
		for(int i=0; i<screenshotList.Count; ++i)
		{
			SaveSessionScreenshot(i);
		}
	}
	
	public void SaveSessionScreenshot(int idx)
	{
		SaveScreenshot(screenshotList[idx]);
	}
	
	public static void ResetSession()
	{
		if (Instance)
		{
			Instance._ResetSession();
		}
	}
	
	public void _ResetSession()
	{
		screenshotList.Clear();
	}
	
	// Use this for initialization
	void Start ()
	{
		ValidateRT();
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
}
