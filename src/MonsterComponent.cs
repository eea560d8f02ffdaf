/*
 * Base for monster parts: Initialize stores the owning MonsterMain, which then drives
 * UpdateComponent.
 */
using UnityEngine;


public class MonsterComponent : MonoBehaviour{
	[HideInInspector]
	public MonsterMain main;
	
	public virtual void Initialize( MonsterMain m ){ main = m; }
	
	
	public virtual void UpdateComponent(){}

	void Start(){
	}

	void Update(){
	}
}
