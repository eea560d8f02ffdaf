/*
 * Drives the 3D indicator in front of the player: which action icon it shows, its bracket style
 * and its tint by accuracy. SetNextType queues an icon and starts a countdown from the track UI's
 * fade-out time. Update decreases the countdown with game time, and when it reaches zero
 * UpdateIcon switches the icons and the rotors. A change requested while another is pending
 * applies the pending one first. The icon map is filled on the first _SetActive call, so anything
 * that reads it before then finds it empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonsterIndicator3DPlayerTarget : MonoBehaviour 
{
	public GameObject 	mainIndicatorGroup;
	public GameObject 	parentedElementsGroup;
	public GameObject	mainRotor;
	public GameObject	bracketRotor;

	public GameObject stuntIcon;
	public GameObject jumpIcon;
	public GameObject failableStuntIcon;
	public GameObject m_BoostLoopIcon;
	Dictionary<DisplayIcon, GameObject> m_IconDictionary = new Dictionary<DisplayIcon, GameObject>();

	public GameObject staticBrackets;
	public GameObject leftBracketDynamic;
	public GameObject rightBracketDynamic;

	public float bracketSize = 2;

	int shaderColorID;

	public enum DisplayIcon
	{
		/// <summary>
		/// Disabled hides both rotors. NoChange keeps the shown icon and is the value m_NextIcon
		/// returns to after each switch.
		/// </summary>
		Disabled = -1,
		NoChange = 0,
		Jump = 1,
		Stunt = 2,
		FailableStunt = 3,
		BoostLoop = 4
	}
	public DisplayIcon m_NextIcon = DisplayIcon.Disabled;
	public DisplayIcon m_Current = DisplayIcon.Disabled;

	public float timeToChange = 1;

	public ParticleSystem pressParticle;

	public void _SetActive(bool lActive)
	{
		if (m_IconDictionary.Count == 0)
		{
			m_IconDictionary.Add(DisplayIcon.Jump, jumpIcon);
			m_IconDictionary.Add(DisplayIcon.Stunt, stuntIcon);
			m_IconDictionary.Add(DisplayIcon.FailableStunt, failableStuntIcon);
			m_IconDictionary.Add(DisplayIcon.BoostLoop, m_BoostLoopIcon);
		}
		// When hiding, any pending icon change is applied at once rather than after the countdown.
		if (!lActive && parentedElementsGroup.activeSelf)
		{
			for (int i = 0 ; i < parentedElementsGroup.transform.childCount; ++i)
			{
				parentedElementsGroup.SetActive(false);
			}	
			timeToChange = 0.0f;
			UpdateIcon();
		}
		mainIndicatorGroup.SetActive(lActive);
		parentedElementsGroup.SetActive(lActive);
	}

	public void TriggerParticle()
	{
		if (pressParticle)
		{
			pressParticle.Play();
		}
	}

	public void NoMoreAreas()
	{
		SetNextType(DisplayIcon.Disabled);
	}

	// Use this for initialization
	void Start () 
	{
		shaderColorID = Shader.PropertyToID("_Color");
	}
	
	void UpdateIcon()
	{
		if (m_NextIcon == DisplayIcon.Disabled)
		{
			mainRotor.SetActive(false);
			bracketRotor.SetActive(false);
		}
		else
		{
			mainRotor.SetActive(true);
			bracketRotor.SetActive(true);
		}

		// Only entries in the icon map are toggled. Exactly the icon equal to m_NextIcon is shown,
		// so Disabled hides all four.
		if (m_NextIcon != DisplayIcon.NoChange)
		{
			foreach(KeyValuePair<DisplayIcon, GameObject> item in m_IconDictionary)
			{
				if (item.Key == m_NextIcon)
				{
					item.Value.SetActive(true);
				}
				else
				{
					item.Value.SetActive(false);
				}
			}
		}
		m_Current = m_NextIcon;
		m_NextIcon = DisplayIcon.NoChange;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if (timeToChange > 0)
		{
			timeToChange -= AdvancedTime.dtGame1;
			if (timeToChange <= 0.0f)
			{
				UpdateIcon();
			}
		}
	}

	public void SetBracketDynamic(bool dynamic)
	{
		if (dynamic)
		{
			staticBrackets.SetActive(false);
			leftBracketDynamic.SetActive(true);
			rightBracketDynamic.SetActive(true);
		}
		else
		{
			staticBrackets.SetActive(true);
			leftBracketDynamic.SetActive(false);
			rightBracketDynamic.SetActive(false);
		}
	}

	public void SetAccuracy(float acc)
	{
		// Example: an accuracy of 0.85 tints every icon green, while 0.79 leaves them white. The
		// tint is written to the _Color property of each icon renderer's material.
		float accuracyThreshold = 0.8f;
		Color color = Color.white;
		if (acc >= accuracyThreshold)
		{
			color = Color.green;
		}

		Dictionary<DisplayIcon, GameObject>.ValueCollection list = m_IconDictionary.Values;
		foreach(GameObject o in list)
		{
			o.renderer.material.SetColor(shaderColorID, color);
		}
	}

	public void SetNextType(DisplayIcon type)
	{
		if (timeToChange > 0.0f)
		{
			UpdateIcon();
		}
		timeToChange = Singleton<MonsterTrackUIManager>.Instance.uiElementfadeOutTime;
		m_NextIcon = type;
	}
}
