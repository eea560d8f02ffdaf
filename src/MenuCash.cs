/*
 * Each Activate of this menu state awards the active profile 10000 cash and 50 premium cash, with
 * no limit on repeats.
 */
using UnityEngine;

public class MenuCash : MenuStateBaseScript 
{
    public override void Activate()
    {
        base.Activate();
        Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardCash(10000);
        Singleton<MonsterProfileManager>.Instance.activeProfile.economy.AwardPremiumCash(50);
    }
	
}
