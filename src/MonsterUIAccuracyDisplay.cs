/*
 * Shows accuracy feedback tied to the player indicator. Initialize points the world-to-screen
 * follower at that indicator. Play shows this object, sets the label's localization term and
 * colour, and plays the particle and the tween.
 */
using UnityEngine;

public class MonsterUIAccuracyDisplay : MonoBehaviour 
{
	public MonsterUIWorldToScreen worldToScreen;
	public UIPlayTween playTween;
	public I2.Loc.Localize labelLocalization;
	public UILabel label;
	public ParticleSystem particleAcc;

	public void Play(float acc, Color c, string loc)
	{
		if (particleAcc != null)
		{
			particleAcc.Play();
		}
		gameObject.SetActive(true);
		if (labelLocalization)
		{
			labelLocalization.Term = loc;
		}
		if (label)
		{
			label.color = c;
		}
		if (playTween)
		{
			playTween.Play(true);
		}
	}

	public void Initialize()
	{
		if (Singleton<MonsterTrackUIManager>.Instance.playerIndicator)
		{
			worldToScreen.SetTarget(Singleton<MonsterTrackUIManager>.Instance.playerIndicator.gameObject);
		}
	}

	public void Activate()
	{
	}

	// Use this for initialization
	void Start () 
	{
		if (particleAcc != null)
		{
			// The particle is paused and cleared at start so it shows nothing until Play.
			particleAcc.Pause();
			particleAcc.Clear();
		}
		if (!worldToScreen)
		{
			worldToScreen = GetComponent<MonsterUIWorldToScreen>();
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
