/*
 * A menu button tied to one decal entry. Initialize sets its label and thumbnail, finds a child
 * sprite named "Possess", and adds a decal with no gold or gem cost to the active vehicle's
 * unlocked list. OnPressed then makes the decal the vehicle's used decal, but only if it is
 * unlocked. It also hands the decal to the customizing state and the loaded texture to the bike
 * preview. Reset clears the binding, so later presses do nothing.
 */
using UnityEngine;
using OBRIFEN;

public class DecalButton : MenuButtonBaseScript
{
    public MonsterDecalCustomizationImporter.DecalElement decalLink;
    public UITexture displayDecalSprite;
    public UILabel decalName;
    Texture decalSet;
    public UISprite boughtChecker;

    public void Reset()
    {
        decalLink = null;
        if (displayDecalSprite)
            displayDecalSprite.mainTexture = null;
        if (decalName)
            decalName.text = string.Empty;
    }

    public void Initialize(MonsterDecalCustomizationImporter.DecalElement decal)
    {
        decalLink = decal;
        if (decalName)
        {
            // An empty UI_Name shows a placeholder text, so a missing name is visible in the menu.
            if (decal.UI_Name == string.Empty)
                decalName.text = "DECAL NAME NOT SET";
            else
                decalName.text = decal.UI_Name;
        }
        // The true argument includes inactive children in the search, and if several sprites are
        // named "Possess" the last one found is kept.
        UISprite[] uisprites = GetComponentsInChildren<UISprite>(true);
        for (int i = 0; i < uisprites.Length; i++)
        {
            if (uisprites[i].name == "Possess")
                boughtChecker = uisprites[i];
        }
        VehicleProfile vp = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
        if (vp != null)
            if (decalLink.Gold_cost <= 0 && decalLink.Gem_cost <= 0 && !vp.unlockedDecals.Contains(decalLink.Decal_name))
                vp.unlockedDecals.Add(decalLink.Decal_name);
        // The loaded texture is kept in decalSet so OnPressed can pass the same texture to the
        // bike preview without loading it again.
        decalSet = Resources.Load<Texture>(decal.Texture_path);
        displayDecalSprite.mainTexture = decalSet;
    }

    public override void OnPressed()
    {
        // A button cleared by Reset ignores presses before the base press behaviour runs.
        if (decalLink == null)
            return;

        base.OnPressed();

        VehicleProfile vp = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
        if (vp != null)
            if (vp.unlockedDecals.Contains(decalLink.Decal_name))
                vp.usedDecal = decalLink.Decal_name;

        MenuMonsterCustomizingStateScript.instance.OnDecalSelect(decalLink);
        BikeMenuManager.ChangeDecalBike(decalSet);
    }
}
