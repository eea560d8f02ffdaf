/*
 * Drives a bot monster's jump and boost inputs, and returns at once for any other controller type.
 * SetJump and SetBoost load countdown timers with inputTime, and UpdateComponent holds the
 * matching main.monsterInput flag while a timer is above zero. It also starts a short jump by
 * itself when the monster is over an obstacle child.
 */
using UnityEngine;

public class MonsterAI : MonsterComponent {

	public float inputTime = 1;
	private float jumpforce;
	private float boostforce;

	public override void Initialize(MonsterMain m)
	{
		base.Initialize(m);
	}

    public void SetJump(bool j)
    {
        if (j)
        {
            jumpforce = inputTime;
        }
    }

    public void SetBoost(bool b)
    {
		if(b)
		{
			boostforce = inputTime;
		}
    }
	
	public override void UpdateComponent () 
	{
		if(main.controllerType != MonsterMain.ControllerType.Bot)
		{
			return;
		}

		if( main.monsterCollision.currentObstacleChild )
		{
			bool forceFail = Singleton<MonsterAIManager>.Instance.ShouldMonsterFail( main );
			
			//give the other monsters a chance to fail at the same area
			bool monsterWillFail = false;
			
			if( forceFail )
			{
				if( Singleton<MonsterAIManager>.Instance.selectedFailArea == main.monsterCollision.currentObstacleChild )
				{
					monsterWillFail = true;
				}
			}			
	
			// Because && binds tighter than ||, this reads (!forceFail && !failJump) ||
			// monsterWillFail. A forced fail at any child other than selectedFailArea gives no
			// jump.
			if( forceFail == false && main.monsterCollision.currentObstacleChild.failJump == false || monsterWillFail == true )
			{
				main.monsterInput.inputActionDownFixed = true;
				jumpforce = 0.1f;
			}
		}
		
		if(jumpforce > 0 )
		{
			main.monsterInput.inputActionDownFixed = true;
			
			// For example, after SetJump with inputTime 1 and deltaTime 0.02, the flag stays set
			// for about 50 updates.
			jumpforce-=main.deltaTime;
		}
		else
		{
			main.monsterInput.inputActionDownFixed = false;
		}
		
		if(boostforce > 0 )
		{
			main.monsterInput.inputBoost = true;
			boostforce-=main.deltaTime;
		}
		else
		{
			main.monsterInput.inputBoost = false;
		}
	}
}
