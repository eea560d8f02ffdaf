/*
 * Registers this object on the GameManager while enabled and clears it when disabled.
 */
using UnityEngine;

public class SlotMachine3DObject : MonoBehaviour 
{
	void OnEnable()
	{
		Singleton<GameManager>.Instance.m_SlotMachine3D = gameObject;
	}
	
	void OnDisable()
	{
		Singleton<GameManager>.Instance.m_SlotMachine3D = null;
	}
}
