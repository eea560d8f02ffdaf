using UnityEngine;

/// <summary>
/// A 3D billboard marker that fades out after a press and then deactivates itself.
/// </summary>
public class MonsterTrackUIElement : MonoBehaviour
{

	public GameObject 									ui3DBillboard;				//!< Billboard

	public Renderer 									ui3DBillboardRenderer;		//!< Renderer

	private bool 										ui3DBillboardFadeOut;		//!< On fadeout

	private bool 										wasPressed;					//!< wasPressed

	private float 										fadeTime;					//!< fadeout time

	/// <summary>
	/// Start
	/// </summary>
	void Start()
	{
		if (ui3DBillboard)
		{
			ui3DBillboardRenderer = ui3DBillboard.GetComponent<Renderer>();
		}
	}
	
	/// <summary>
	/// On press
	/// </summary>
	/// <param name="acc"></param>
	public void OnPress(float acc)
	{
		ui3DBillboardFadeOut = true;
		// The fade starts at the manager's full fade time. Progress below is measured against that
		// same value.
		fadeTime = Singleton<MonsterTrackUIManager>.Instance.uiElementfadeOutTime;
		Singleton<MonsterTrackUIManager>.Instance.OnElementPress(this, acc);
	}
	
	/// <summary>
	/// Update accuracy
	/// </summary>
	/// <param name="acc"></param>
	public void UpdateAccuracy(float acc)
	{
	}

	/// <summary>
	/// On area exit
	/// </summary>
	public void OnAreaExit()
	{
		if (wasPressed)
		{
			return;
		}
	}

	/// <summary>
	/// On area enter
	/// </summary>
	public void OnAreaEnter()
	{

	}

	/// <summary>
	/// UpdateFade
	/// </summary>
	public void UpdateFadeOut()
	{
		if (ui3DBillboard && ui3DBillboardFadeOut)
		{
			var col = ui3DBillboardRenderer.material.color;
			
			fadeTime -= AdvancedTime.dtGame1;
			// The clamp to 1 means a fade time above 1 second starts partly faded. Example: a fade
			// time of 2 starts at alpha 0.5.
			fadeTime = Mathf.Clamp(fadeTime, 0.0f, 1.0f);
			
			// A fade time of 0 on the manager divides by zero here.
			col.a = Mathf.Lerp(1.0f, 0.0f, 1.0f - (fadeTime / Singleton<MonsterTrackUIManager>.Instance.uiElementfadeOutTime));
			
			ui3DBillboardRenderer.material.color = col;
			
			// Alpha reaches 0 only once fadeTime hits 0, and then the whole element is
			// deactivated, which stops Update.
			if (col.a <= 0.0f)
			{
				gameObject.SetActive(false);
			}
		}
	}

	/// <summary>
	/// Uodate pos
	/// </summary>
	public void UpdatePosition()
	{

	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{
		UpdateFadeOut();
	}
}
