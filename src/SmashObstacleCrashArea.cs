/*
 * Area that crashes each monster entering it, after the base area handling, and plays the
 * collision sound.
 */
using OBRIFEN;
using Newtonsoft.Json;
using UnityEngine;

public class SmashObstacleCrashArea : MonsterArea
{
	public AudioEvent audObstacleColl;


    public override void OnMonsterEnterArea(MonsterMain mm)
    {
        base.OnMonsterEnterArea(mm);
        mm.DoCrash();
		audObstacleColl.Play();
    }

	void Start()
	{
	}

	void Update()
	{
	}
}
