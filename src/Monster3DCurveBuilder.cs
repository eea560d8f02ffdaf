using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out a jump arc as a chain of instantiated markers, and moves the stunt UI markers onto the
/// arc.
/// </summary>
public class Monster3DCurveBuilder : Singleton<Monster3DCurveBuilder>
{
	public GameObject 				curveElement;
	public GameObject 				stuntElement;
	public GameObject				jumpElement;
	public float					resolution = 0.1f;

	public List<Transform> 			obstaclesOnTrack = new List<Transform>();
	public List<GameObject> 		stunt3DElements = new List<GameObject>();

	public class Monster3DCurveVisualization
	{
		public List<GameObject> 	instancedElements = new List<GameObject>();
	}

	List<Monster3DCurveVisualization> builtCurves  = new List<Monster3DCurveVisualization>();

	/// <summary>
	/// Init visual stunt display thing
	/// </summary>
	/// <param name="ors"></param>
	private void InitStunts(ObstacleRootScript ors)
	{
		for (int i = 0; i < ors.linkedStuntList.Count; i++)
		{
			MonsterStuntAreaRoot stunt = ors.linkedStuntList[i];
			stunt.userInterfaceElement.gameObject.SetActive(true);
		}
	}

	/// <summary>
	/// Position stunt, thank you bad structured code.
	/// </summary>
	/// <param name="ors"></param>
	/// <param name="prevpos"></param>
	/// <param name="curvepos"></param>
	private void PositionStunt(ObstacleRootScript ors, Vector3 prevpos, Vector3 curvepos)
	{
		for (int i = 0; i < ors.linkedStuntList.Count; i++)
		{
			Vector3 stuntpos = ors.linkedStuntList[i].startArea.transform.position;

			// Only stunts whose start lies strictly between two consecutive arc samples on z are
			// moved. A stunt exactly on a sample z is skipped.
			if(stuntpos.z > prevpos.z && stuntpos.z < curvepos.z)
			{
				// Do a lot of "hacks"
				Vector3 finalpos = stuntpos;
				// The marker keeps the stunt's x and z but takes the arc's height.
				finalpos.y = curvepos.y;

				ors.linkedStuntList[i].userInterfaceElement.transform.position = finalpos;
			}
		}
	}

	/// <summary>
	/// Build curve
	/// </summary>
	/// <param name="ors"> Obstacle root</param>
	/// <param name="mj">Jump associated w/ obstacle</param>
	public void BuildCurve(ObstacleRootScript ors, MonsterJump mj, Vector3 playerpos)
	{
		InitStunts(ors);

		Vector3 origin = ors.GetJumpOffPointOnGround();

		// Start float of the jump arc
		origin.z += 0.5f;

		Monster3DCurveVisualization curveViz = new Monster3DCurveVisualization();

		// Built curves are kept in the list and never removed here, so their instances persist.
		builtCurves.Add(curveViz);

		// Build curve
		float max = mj.GetMaxTime();

		Vector3 prevpos = origin;

		// The arc is built along world +z only, with x fixed at the origin. Example: max 1.0 with
		// resolution 0.1 gives about 10 markers. A resolution of 0 or less would never end the
		// loop.
		for (float i = 0; i < max; i += resolution)
		{
			float height = mj.jumpCurveField.GetValue(i, mj.speed);

			Vector3 pos = new Vector3(0, height, i);

			GameObject go =  Instantiate(curveElement) as GameObject;
			go.transform.position = pos + origin;

			curveViz.instancedElements.Add(go);

			PositionStunt(ors, prevpos, go.transform.position);

			prevpos = go.transform.position;
		}
		
	}

	/// <summary>
	/// Start
	/// </summary>
	void Start()
	{

	}

	/// <summary>
	/// Update
	/// </summary>
	void Update()
	{

	}
}
