/*
 * Tags an obstacle with its kind and the indicator element it drives.
 */
using UnityEngine;

public class ObstacleIndicatorType : MonoBehaviour {
	
	public enum EType {
		jump,
		stuntStart,
		stuntEnd
	}
	
	public EType type = EType.jump;
	
	////////////////////////
	
	public ObstacleIndicatorElementScript indicatorLink;
}
