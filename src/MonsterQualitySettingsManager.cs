/*
 * Logs device information, then lowers the rendering quality level step by step while the frame
 * rate stays low. Awake records the current level and runs DetectDevice once, which writes
 * SystemInfo to a file and the console and applies frame-rate, vsync and quality defaults. It then
 * starts a grace period of half timebeforenextswitch. Update counts that period down, then times
 * how long the FPS counter stays below fpsDownSwitchLimit. After fpsLowTimeToSwitch continuous
 * seconds it drops one level and restarts the full grace period.
 */
using UnityEngine;
using System.IO;

public class MonsterQualitySettingsManager : Singleton<MonsterQualitySettingsManager> {
	public bool m_EveryPlaySupported = false;
	
	/// <summary>
	/// Frames per second below which time counts as low.
	/// </summary>
	public float fpsDownSwitchLimit = 28;
	/// <summary>
	/// Seconds of uninterrupted low FPS needed before one level drop.
	/// </summary>
	public float fpsLowTimeToSwitch = 4;
	
	/// <summary>
	/// Seconds after each drop before FPS is watched again; Awake starts with half of it, 30 s with
	/// the default.
	/// </summary>
	public float timebeforenextswitch = 60;
	/// <summary>
	/// Remaining grace seconds; FPS is only sampled once this goes below zero.
	/// </summary>
	public float currenttimetonextswitch = 30;
	
	private int currentquality;
	public float fpsaverage;
	public float currentLowFPSTime;
	
	private Stream logfile = null;
	private StreamWriter sw = null;
	
	void CreateLogFile() {	
		string filePath = Application.persistentDataPath + "/deviceinfo.txt";
		logfile = new FileStream(filePath, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
		
		if (logfile != null) {
			sw = new StreamWriter(logfile);
		}
	}
	
	void CloseLogFile() {
		if (sw != null) {
			sw.Flush();
			sw.Close();
		}
	}
	
	/// <summary>
	/// Call only between CreateLogFile and CloseLogFile, since sw is not cleared after it is
	/// closed.
	/// </summary>
	void LogToFile(string s) {
		if (sw != null) {
			sw.WriteLine(s);
		}
		Debug.Log(s);
	}
	
	public bool IsLowestQuality() {
		return currentquality == 0;
	}
	
	public void DetectDevice() {
		CreateLogFile();
		LogToFile("DetectDevice - System Info");
		LogToFile("SystemInfo.deviceModel: "+SystemInfo.deviceModel);
		LogToFile("SystemInfo.deviceName: "+SystemInfo.deviceName);
		LogToFile("SystemInfo.deviceType: "+SystemInfo.deviceType.ToString());
		LogToFile("SystemInfo.deviceUniqueIdentifier: "+SystemInfo.deviceUniqueIdentifier);
		LogToFile("SystemInfo.graphicsDeviceID: "+SystemInfo.graphicsDeviceID.ToString());
		LogToFile("SystemInfo.graphicsDeviceName: "+SystemInfo.graphicsDeviceName);
		LogToFile("SystemInfo.graphicsDeviceVendorID: "+SystemInfo.graphicsDeviceVendorID.ToString());
		LogToFile("SystemInfo.graphicsMemorySize: "+SystemInfo.graphicsMemorySize.ToString());
		LogToFile("SystemInfo.graphicsPixelFillrate: "+SystemInfo.graphicsPixelFillrate.ToString());
		LogToFile("SystemInfo.graphicsShaderLevel: "+SystemInfo.graphicsShaderLevel.ToString());
		LogToFile("SystemInfo.maxTextureSize: "+SystemInfo.maxTextureSize.ToString());
		LogToFile("SystemInfo.npotSupport: "+SystemInfo.npotSupport.ToString());
		LogToFile("SystemInfo.operatingSystem: "+SystemInfo.operatingSystem);
		LogToFile("SystemInfo.processorCount: "+SystemInfo.processorCount.ToString());
		LogToFile("SystemInfo.processorType: "+SystemInfo.processorType);
		LogToFile("SystemInfo.supportedRenderTargetCount: "+SystemInfo.supportedRenderTargetCount.ToString());
		LogToFile("SystemInfo.supports3DTextures: "+SystemInfo.supports3DTextures.ToString());
		LogToFile("SystemInfo.supportsAccelerometer: "+SystemInfo.supportsAccelerometer.ToString());
		LogToFile("SystemInfo.supportsComputeShaders: "+SystemInfo.supportsComputeShaders.ToString());
		LogToFile("SystemInfo.supportsGyroscope: "+SystemInfo.supportsGyroscope.ToString());
		LogToFile("SystemInfo.supportsImageEffects: "+SystemInfo.supportsImageEffects.ToString());
		LogToFile("SystemInfo.supportsInstancing: "+SystemInfo.supportsInstancing.ToString());
		LogToFile("SystemInfo.supportsLocationService: "+SystemInfo.supportsLocationService.ToString());
		LogToFile("SystemInfo.supportsRenderTextures: "+SystemInfo.supportsRenderTextures.ToString());
		LogToFile("SystemInfo.supportsRenderToCubemap: "+SystemInfo.supportsRenderToCubemap.ToString());
		LogToFile("SystemInfo.supportsShadows: "+SystemInfo.supportsShadows.ToString());
		LogToFile("SystemInfo.supportsSparseTextures: "+SystemInfo.supportsSparseTextures.ToString());
		LogToFile("SystemInfo.supportsStencil: "+SystemInfo.supportsStencil.ToString());
		LogToFile("SystemInfo.supportsVertexPrograms: "+SystemInfo.supportsVertexPrograms.ToString());
		LogToFile("SystemInfo.supportsVibration: "+SystemInfo.supportsVibration.ToString());
		CloseLogFile();
		
		// DEFAULT
		int fps = 30;
		// A vSyncCount of 2 waits for two vertical blanks per frame, halving the display rate.
		int vsync = 2;
		int quality = currentquality;
		
		if (Application.platform == RuntimePlatform.Android) {
			Debug.Log("Android detected");
			m_EveryPlaySupported = false;
			
			// Android starts at level 0, so Update never lowers quality there.
			quality = 0;
			fps = 30;
			vsync = 2;
		}
		
		Application.targetFrameRate = fps;
		QualitySettings.vSyncCount = vsync;
		SetQualityFromDevice(quality);
	}
	
	public override void Awake() {
		base.Awake();
		currentquality = QualitySettings.GetQualityLevel();
		
		DetectDevice();
		
		currenttimetonextswitch = timebeforenextswitch/2f;
	}
	
	private void SetQualityFromDevice(int idx) {
		// Passing true applies expensive changes at once; the level is read back so currentquality
		// matches Unity's active level.
		QualitySettings.SetQualityLevel(idx, true);
		currentquality = QualitySettings.GetQualityLevel();
		
		if (Debug.isDebugBuild) {
			NGUIDebug.Log("Set quality index: " + idx.ToString());
		}
	}

	private void DecreaseQuality() {
		QualitySettings.DecreaseLevel();
		currentquality = QualitySettings.GetQualityLevel();
		
		if (Debug.isDebugBuild) {
			NGUIDebug.Log("Decrease quality level");
			Debug.Log("Decrease quality level");
		}
		
		currenttimetonextswitch = timebeforenextswitch;
		currentLowFPSTime = 0;
	}
	
	void Update () {
		// Level 0 is the floor, so there is nothing left to lower.
		if (currentquality <= 0) {
			return;
		}
		
		if (currenttimetonextswitch >= 0) {
			currenttimetonextswitch -= Time.deltaTime;
		} else {			
			// Low time must be continuous: any frame at or above the limit resets it, so with the
			// defaults a drop needs 4 s straight under 28 FPS.
			if (Singleton<FPSCounterScript>.Instance.fps < fpsDownSwitchLimit) {
				currentLowFPSTime += Time.deltaTime;
			} else {
				currentLowFPSTime = 0;
			}
			
			if (currentLowFPSTime >= fpsLowTimeToSwitch) {
				DecreaseQuality();
			}
		}
	}
}
