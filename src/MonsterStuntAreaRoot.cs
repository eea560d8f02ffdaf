using UnityEngine;

/// <summary>
/// A stunt made of a start child area and an end child area. It links the children back to itself
/// and registers with the track UI manager.
/// </summary>
public class MonsterStuntAreaRoot : OBRIFEN.InputArea
{
	#region Members
	#region Public

	public MonsterStuntAreaChild		startArea; 					//!< hte begining of the stunt arrea
	public MonsterStuntAreaChild		endArea;					//!< End of the stunt area
	[HideInInspector] public ObstacleRootScript jumpLink; 			//!< this guys jump, on trigger, estarts a stunt
	
	public bool							crashOnfail;				//!< Crash on failure?

	#endregion
	#region Private
	#endregion
	#endregion
	#region Functions
	#region Public

	/// <summary>
	/// Accuracy of the monster within the start area
	/// </summary>
	/// <param name="mm"></param>
	/// <returns></returns>
	public override float GetAccuracy(MonsterMain mm)
	{
		// Cheat mode always reports full accuracy.
		if(Singleton<RaceManager>.Instance.cheatMode)
		{
			return 1.0f;
		}

		// Accuracy is measured only against the start area's collider, never the end area.
		return MonsterUtility.GetAreaAccuracy(startArea.gameObject.collider, mm.transform);
	}


	/// <summary>
	/// On Activate the stunt
	/// </summary>
	public void OnActivateStunt(float acc)
	{
		if (userInterfaceElement)
		{
			userInterfaceElement.OnPress(acc);
		}
	}

	/// <summary>
	/// On deactivate
	/// </summary>
	public void OnDeactivateStunt()
	{
	
	}

	/// <summary>
	/// Init 3 display
	/// </summary>
	public override void Initialize3DVisualization()
	{
		// Crash-on-fail stunts get a different UI element type.
		if(crashOnfail)
		{
			userInterfaceElement  = Singleton<MonsterTrackUIManager>.Instance.BuildFailableStuntUIElement(this);
		}
		else
		{
			userInterfaceElement  = Singleton<MonsterTrackUIManager>.Instance.BuildStuntUIElement(this);
		}
	}

	/// <summary>
	/// Set parent & register if needed
	/// </summary>
	public override void Start()
	{
		if(startArea)
		{
			startArea.parent = this;
		}
		if(endArea)
		{
			endArea.parent = this;
		}
		
		// Registration is skipped when no track UI manager exists, so the stunt then gets no UI
		// element.
		if(Singleton<MonsterTrackUIManager>.Instance)
		{
			Singleton<MonsterTrackUIManager>.Instance.RegisterStuntArea(this);
		}
	}

	/// <summary>
	/// On Start enter
	/// </summary>
	/// <param name="mm"></param>
	public void OnStartAreaEnter(MonsterMain mm)
	{
		mm.StuntStartAreaEnter(this);
	}

	/// <summary>
	/// On start exit
	/// </summary>
	/// <param name="mm"></param>
	public void OnStartAreaExit(MonsterMain mm)
	{
		mm.StuntStartAreaExit(this);
	}

	/// <summary>
	/// On end enter
	/// </summary>
	/// <param name="mm"></param>
	public void OnEndAreaEnter(MonsterMain mm)
	{
		mm.StuntEndAreaEnter(this);
	}

	/// <summary>
	/// On end exit
	/// </summary>
	/// <param name="mm"></param>
	public void OnEndAreaExit(MonsterMain mm)
	{
		mm.StuntEndAreaExit(this);
	}

	/// <summary>
	/// Process enter stunt
	/// </summary>
	/// <param name="mm"></param>
	public void ProcessEnterArea(MonsterStuntAreaChild child, MonsterMain mm)
	{
		// If the same child is set as both start and end, only the start handler runs.
		if(child == startArea)
		{
			OnStartAreaEnter(mm);
		}
		else if (child == endArea)
		{
			OnEndAreaEnter(mm);
		}

	}

	/// <summary>
	/// Process exit stunt
	/// </summary>
	/// <param name="mm"></param>
	public void ProcessExitArea(MonsterStuntAreaChild child, MonsterMain mm)
	{
		if(child == startArea)
		{
			OnStartAreaExit(mm);
		}
		else if (child == endArea)
		{
			OnEndAreaExit(mm);
		}
	}
	#endregion
	#region Protected
	public override void Update()
	{

	}

	#endregion
	#region Private
	#endregion
	#endregion
	
}
