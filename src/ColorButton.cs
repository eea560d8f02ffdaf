/*
 * A menu button tied to one colour entry. A press stores the colour on the active vehicle profile
 * when that paint is unlocked, then tells the customising menu and recolours the preview bike.
 * Reset clears the link, so the button ignores presses until it is linked again.
 */
using UnityEngine;
using OBRIFEN;

public class ColorButton : MenuButtonBaseScript
{
	
	public MonsterColorCustomizationImporter.ColorElement colorLink;
	public UISprite displayColorSprite;
	public UILabel colorName;

	public UISprite boughtChecker;
	
	Color[] colorSet = new Color[3];
	    
    public void Reset()
	{

		this.colorLink = null;
		if(displayColorSprite)
			displayColorSprite.spriteName = string.Empty;
		if(colorName)
			colorName.text = string.Empty;
	
	}
	
    public void Initialize(MonsterColorCustomizationImporter.ColorElement color)
	{
	}

	/// <summary>
	/// Splits on commas and fills the components in order r, g, b, a. A part that fails to parse
	/// becomes 0 and absent parts stay 0, so "1,0.5,x" gives (1, 0.5, 0, 0).
	/// </summary>
	public static Color stringToColor(string str)
	{
		Color result = new Color();
		string[] componentTextArr = str.Split(",".ToCharArray());
		for (int i = 0; i < componentTextArr.Length; i++) 
		{
			float compValue = 0;

			if(float.TryParse(componentTextArr[i],out compValue) == true)
			{
				result[i] = compValue;
			}else
			{
				result[i] = 0;
			}
		}
		
		return result;
	}
    public override void OnPressed()
	{
		if(colorLink == null)
			return;

		base.OnPressed ();

		VehicleProfile vp = Singleton<MonsterProfileManager>.Instance.activeProfile.vehicleDatabase.GetActiveVehicleProfile();
		if(vp != null)
		{
			// Only an unlocked paint is written to the profile; the menu notification and the bike
			// recolour below run either way.
			if(vp.unlockedPaints.Contains(colorLink.Name))
			{
				vp.colorName = colorLink.Name;
				vp.colorRed = colorSet[0];
				vp.colorGreen = colorSet[1];
				vp.colorBlue = colorSet[2];
			}
		}

		MenuMonsterCustomizingStateScript.instance.OnColorSelect(colorLink);
		BikeMenuManager.ChangeColorBike(colorSet[0],colorSet[1],colorSet[2]);
	}
	
}
