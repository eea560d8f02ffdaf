/*
 * A menu button tied to one costume entry. Initialize fills the label and icon, loads the costume
 * prefab from Resources and grants free costumes to the driver profile. A press equips the costume
 * only if it is unlocked, but always tells the customising menu and swaps the preview biker to the
 * loaded prefab.
 */
using UnityEngine;
using OBRIFEN;

public class CostumeButton : MenuButtonBaseScript
{
	
	public MonsterPlayerCostumeListImporter.CostumeElement costumeLink;
	public UISprite displayCostumeSprite;
	public UILabel costumeName;
	
	GameObject costumeSet;
	
	public UISprite boughtChecker;
    
    public void Reset()
	{
		this.costumeLink = null;
		if(displayCostumeSprite)
			displayCostumeSprite.spriteName = string.Empty;
		if(costumeName)
			costumeName.text = string.Empty;
	}
	
    /// <summary>
    /// Must run before OnPressed so that costumeSet holds the prefab passed to ChangeBiker.
    /// </summary>
    public void Initialize(MonsterPlayerCostumeListImporter.CostumeElement costume)
	{
		costumeLink = costume;
		if(costumeName)
		{
			if(costume.UI_Name == string.Empty)
				costumeName.text = "COSTUME NAME NOT SET";
			else
				costumeName.text = costume.UI_Name;
		}
		
		costumeSet = Resources.Load<GameObject>(costume.Path);

		displayCostumeSprite.spriteName = costume.UI_Icon;
		
		DriverProfile driverProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile;
		// A costume with no gold and no gem cost counts as owned; the Contains check stops it from
		// being added twice.
		if(driverProfile != null && ( costumeLink.Gold_cost <= 0) && ( costumeLink.Gem_cost <= 0) && driverProfile.unlockedCostumes.Contains(costumeLink.Costume_Name) == false)
		{
			driverProfile.unlockedCostumes.Add(costumeLink.Costume_Name);
		}

		// The last child sprite named Possess, inactive ones included, replaces any inspector-set
		// boughtChecker.
		UISprite[] uis = GetComponentsInChildren<UISprite>(true);
		for (int i = 0; i < uis.Length; i++) 
		{
			if(uis[i].name == "Possess")
			{
				boughtChecker = uis[i];
			}
		}		
	}

    public override void OnPressed()
	{
		if(costumeLink == null)
			return;

		base.OnPressed ();

		DriverProfile driverProfile = Singleton<MonsterProfileManager>.Instance.activeProfile.driverProfile;
		if(driverProfile != null)
		{
			if(driverProfile.isCostumeUnlocked(costumeLink.Costume_Name))
			{
				driverProfile.usedCostumeName = costumeLink.Costume_Name;
				driverProfile.usedCostumePrefabPath = costumeLink.Path;
			}
		}

		MenuMonsterCustomizingStateScript.instance.OnCostumeSelect(costumeLink);
		BikeMenuManager.ChangeBiker(costumeSet);
	}
	
}
