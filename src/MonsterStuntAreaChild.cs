using UnityEngine;

/// <summary>
/// Forwards trigger events to its root. The parent field is assigned only in
/// MonsterStuntAreaRoot.Start, so events arriving before that, or on a child not linked as start or
/// end, would dereference null.
/// </summary>
public class MonsterStuntAreaChild : MonsterArea 
{
	#region Members
	#region Public
	[HideInInspector] public MonsterStuntAreaRoot		parent = null;		//!< Parent
	#endregion
	#region Private
	#endregion
	#endregion
	#region Functions
	#region Public

	/// <summary>
	/// On monster enter area
	/// </summary>
	/// <param name="mm"></param>
	public override void OnMonsterEnterArea(MonsterMain mm)
	{
		parent.ProcessEnterArea(this, mm);
	}

	/// <summary>
	/// On monster exit area
	/// </summary>
	/// <param name="mm"></param>
	public override void OnMonsterLeaveArea(MonsterMain mm)
	{
		parent.ProcessExitArea(this, mm);
	}

	#endregion
	#region Protected
	/// <summary>
	/// Start
	/// </summary>
	void Start () 
	{
	
	}
	
	/// <summary>
	/// Update
	/// </summary>
	void Update () 
	{
	
	}
	#endregion

	#region Private
	#endregion
	#endregion
}
