using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Steers toward a point far along the current waypoint's forward axis.
/// </summary>
public class MonsterWaypoint : MonsterComponent 
{
	/// <summary>
	/// The list holds the active children of trackPath in hierarchy order, or trackPath itself when
	/// it has no children.
	/// </summary>
	private List<Transform> WaypointList;
	private Transform TargetWaypoint;
	private Vector3 calculatedDistantPoint;
	public Transform trackPath;	
	
	// Get position in from waypoint list 
	public Vector3 GetInitialPosition()
	{
		// With no waypoints this returns the zero vector.
		Vector3 pos = new Vector3();
		
		if(WaypointList.Count >0)
		{
			pos = WaypointList[0].position;
		}
		
		return pos;
	}
	
	// Find Position to the monster target by waypoint system
	// Target position is celculated by distance to waypoint to make monster face its ahead
	public Vector3 GetTargetPosition(Vector3 currentposition)
	{
		return calculatedDistantPoint;
	}
	
	public void ResetRace()
	{
		TargetWaypoint = null;
		
		if(WaypointList.Count >0)
		{
			TargetWaypoint = WaypointList[0];
		}
		
		CalculateDistantPoint();
	}
		
	// Use this for initialization. Set target waypoint to the first one in list
	public override void Initialize(MonsterMain m)
	{
		base.Initialize(m);
		
		WaypointList = new List<Transform>();
		
		if (trackPath!=null)
		{
			if (trackPath.childCount>0)
			{
				for(int i=0; i< trackPath.childCount;i++)
				{
					if(trackPath.GetChild(i).gameObject.activeSelf)
						WaypointList.Add(trackPath.GetChild(i));
				}
			}
			else
			{
				WaypointList.Add(trackPath);
			}
		}
		
		if( WaypointList.Count >0)
		{
			TargetWaypoint = WaypointList[0];
		}
		
		CalculateDistantPoint();
	}
	
	private void CalculateDistantPoint()
	{
		// A far point makes the heading follow the waypoint's forward direction, whatever the
		// monster's position.
		float ReferenceDistant = 10000.0f;
		
		// Find direction and calculare target location distant from monster
		if(TargetWaypoint == null)
		{
			calculatedDistantPoint = main.transform.position + main.transform.forward * ReferenceDistant;
			return;
		}

		calculatedDistantPoint = TargetWaypoint.position + TargetWaypoint.forward * ReferenceDistant;
	}
	
	public override void UpdateComponent()
	{
	}
}
