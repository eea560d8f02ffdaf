/*
 * Cycles through a list of part levels and hands the current level's stats to VehicleBaseScript.
 */
using UnityEngine;
using System.Collections.Generic;

public class VehicleUpgradePath : MonoBehaviour
{
	public List<VehiclePartScript> upgradeList;
	public int currentLevel;
	
	public static VehicleUpgradePath AddToObject(GameObject obj){
		VehicleUpgradePath component = (VehicleUpgradePath) obj.AddComponent(typeof(VehicleUpgradePath));
		component.upgradeList = new List<VehiclePartScript>();
		component.currentLevel = 0;
		return component;
	}
	
	/// <summary>
	/// Wraps to the first level past the end; with three levels, level 2 goes to 0.
	/// </summary>
	public void Upgrade(){
		currentLevel++;
		if(currentLevel >= upgradeList.Count){
			currentLevel = 0;
		}
	}
	/// <summary>
	/// Wraps to the last level below zero; with three levels, level 0 goes to 2.
	/// </summary>
	public void DownGrade(){
		currentLevel--;
		if(currentLevel < 0){
			currentLevel = upgradeList.Count-1;
		}
	}
	
	public VehicleStats getActiveStats(){
		// currentLevel must be a valid index, so an empty list makes this throw.
		VehiclePartScript partScript = (VehiclePartScript)upgradeList[currentLevel];
		return partScript.statValue;
	}
}
