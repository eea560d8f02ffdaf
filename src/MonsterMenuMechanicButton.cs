/*
 * Shows one tune-up offer. Validate checks the label and group links and caches the UIEventTrigger
 * that the screen subscribes to. SetData fills the price and race-count labels from a ButtonData.
 * It then activates exactly one of the bought, free and pay groups, and records isBought and
 * isFree so the screen's press handler can choose a path.
 */
using UnityEngine;

public class MonsterMenuMechanicButton : MonoBehaviour 
{
	public UILabel priceLabel;
	public UILabel trackCountLabel;


	public GameObject freeGroup;
	public GameObject payGroup;
	public GameObject boughtGroup;

	/// <summary>
	/// Filled by Validate from this same GameObject; the mechanic screen adds its click delegate
	/// here.
	/// </summary>
	[HideInInspector]
	public UIEventTrigger eventTrigger;

	[HideInInspector]
	public bool isFree = false;

	[HideInInspector]
	public bool isBought = false;

	private MonsterMechanicManager.ButtonData _data = null;
	public MonsterMechanicManager.ButtonData data 
	{
		get
		{
			return _data;
		}
	}



	[ContextMenu("Validate")]
	public bool Validate()
	{
		bool success = true;

		if (priceLabel == null)
		{
			Utility.EditorMessage(gameObject, "Price Label not found!", "Please link price label! ", true);
			success = false;
		}

		if (trackCountLabel == null)
		{
			Utility.EditorMessage(gameObject, "Track label not found", "Please link track count label! ", true);
			success = false;
		}

		if (freeGroup == null)
		{
			Utility.EditorMessage(gameObject, "Free Group not found", "Please link free group", true);
			success = false;
		}

		if (payGroup == null)
		{
			Utility.EditorMessage(gameObject, "Pay Group not found", "Please link Pay group", true);
			success = false;
		}
		
		eventTrigger = GetComponent<UIEventTrigger>();

		if (eventTrigger == null)
		{
			Utility.EditorMessage(gameObject, "UIEventTrigger missing", "Add UIEventTrigger", true);
			success = false;
		}

		if (success)
		{
			Debug.Log("MonsterMenuMechanicButton seems ok!");

			
		}

		return success;
	}


	public void SetData(MonsterMechanicManager.ButtonData d, bool free, int currenttuneup)
	{
		// Validate runs on every call, so a missing link leaves the button showing its previous
		// data. boughtGroup is not checked there but is used below.
		if ( ! Validate())
		{
			return;
		}

		_data = d;

		priceLabel.text = data.premiumPrice.ToString();
		// For example, a raceCountTuneUp of 3 shows "3 Races".
		trackCountLabel.text = data.raceCountTuneUp.ToString() + " Races";
		
		bool alreadybought = false;

		// Any offer at or below the vehicle's current tune-up count counts as bought. With a
		// current count of 5, a 5-race offer is bought and a 10-race offer is not.
		if (currenttuneup >= _data.raceCountTuneUp)
		{
			alreadybought = true;
		}

		if (alreadybought)
		{
			boughtGroup.SetActive(true);
			freeGroup.SetActive(false);
			payGroup.SetActive(false);
		}
		else
		{
			if (free)
			{
				freeGroup.SetActive(true);
				payGroup.SetActive(false);
				boughtGroup.SetActive(false);
			}
			else
			{
				freeGroup.SetActive(false);
				payGroup.SetActive(true);
				boughtGroup.SetActive(false);
			}
		}	

		this.isBought = alreadybought;
		this.isFree = free;
	}
	// Use this for initialization
	void Start () 
	{
		
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}

}
