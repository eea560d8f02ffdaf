/*
 * Holds one shop item's catalogue data: category, name, numeric ID, regular and premium price,
 * level requirement and a consumable flag.
 */
using UnityEngine;

public class BaseItemData
{
    public string itemCategory;
    public string itemName;
    public int itemID;
    public int price;
    public int pricePremium;
    public int levelRequirement;
    public bool consumable;

    public BaseItemData(BaseItemData bid)
    {
        itemCategory = bid.itemCategory;
        itemName = bid.itemName;

        price = bid.price;
        pricePremium = bid.pricePremium;
        levelRequirement = bid.levelRequirement;
        consumable = bid.consumable;
    }

    /// <summary>
    /// itemID and consumable are not parameters here, so they keep their defaults of 0 and false
    /// until the caller sets them.
    /// </summary>
    public BaseItemData(string cat, string n, int p, int pp, int lr)
    {
        itemCategory = cat;
        itemName = n;
        price = p;
        pricePremium = pp;
        levelRequirement = lr;
    }
}
