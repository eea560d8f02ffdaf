/*
 * Passes Unity's OnAnimatorMove callback on to the assigned MonsterMain, when one is set.
 */
using UnityEngine;

public class MonsterAnimatorCallback : MonoBehaviour 
{
	[HideInInspector]
	public MonsterMain main;
	
	void Start()
	{
	}

	void OnAnimatorMove()
	{
		if( main )
		{
			main.OnAnimatorMove();
		}
	}
}
