/*
 * Provides four scaled time channels (system, two game channels, UI) through static accessors
 * backed by a single hidden component that is created on first access and kept across scene loads.
 * Each fixed step, every channel's delta is recomputed as the fixed timestep times that channel's
 * scale, the global scale and the debug scale. Callers read deltas or scales by channel and adjust
 * them at any time. The accessors only return values cached from the last fixed step or from the
 * last scale change.
 */
using UnityEngine;

public class AdvancedTime : MonoBehaviour {
	private float realTime			= 0;
	private float realDelta			= 0;
	private float _globalScale		= 1f;
	private float _globalScaleDebug	= 1f;

	/// <summary>
	/// The enum order is the index into the delta and scale arrays, so new channels must be added
	/// to both arrays as well.
	/// </summary>
	public enum TimeType { ttSystem, ttGame1, ttGame2, ttUI };
	
	private float[] delta			= new float[ 4 ];
	private float[] scale			= new float[] { 1f, 1f, 1f, 1f };

	//
	// singleton
	//

	protected AdvancedTime()
	{}
	public void ResetScale()
	{
		globalScale 					= 1f;
		for (int i = 0; i < scale.Length; i++)
			SetScale( ( TimeType )i, 1 );
	}


	private static AdvancedTime inst		= null;

	public static float globalScale
	{
		// The GetDelta call is made only so the instance gets spawned before inst is dereferenced.
		get { GetDelta( TimeType.ttSystem ); return inst._globalScale; }
		set {GetDelta( TimeType.ttSystem ); inst._globalScale = value; }
	}

	public static float globalScaleDebug
	{
		get { GetDelta( TimeType.ttSystem ); return inst._globalScaleDebug; }
		set {GetDelta( TimeType.ttSystem ); inst._globalScaleDebug = value; }
	}

	public static float dtSystem
	{ get { return GetDelta( TimeType.ttSystem ); } }

	public static float dtGame1
	{ get { return GetDelta( TimeType.ttGame1 ); } }

	public static float dtGame2
	{ get { return GetDelta( TimeType.ttGame2 ); } }

	public static float dtUI
	{ get { return GetDelta( TimeType.ttUI ); } }

	public static float scaleUI
	{get { return GetScale( TimeType.ttUI ); } set { SetScale( TimeType.ttUI, value ); } }
	public static float scaleGame1
	{get { return GetScale( TimeType.ttGame1 ); } set { SetScale( TimeType.ttGame1, value ); } }
	public static float scaleGame2
	{get { return GetScale( TimeType.ttGame2 ); } set { SetScale( TimeType.ttGame2, value ); } }

	/// <summary>
	/// This returns the cached value and does not recompute it, so it changes only in FixedUpdate
	/// or SetScale.
	/// </summary>
	public static float GetDelta( TimeType tt )
	{
		if ( inst == null ) Spawn();
		return inst[ tt ];
	}

	public static float GetScale( TimeType tt )
	{
		if ( inst == null ) Spawn();
		// The debug scale is not applied here, unlike in FixedUpdate; for example, a channel scale
		// of 0.5 with a global scale of 2 gives 1.
		return inst.scale[ ( int )tt ] * globalScale;
	}

	private static void SetScale( TimeType tt, float newscale )
	{
		if ( inst == null ) Spawn();

		inst.scale[ ( int )tt ] = newscale;
		// The channel's delta is refreshed immediately so a reader sees the new scale before the
		// next fixed step; the debug scale is left out.
		inst.delta[ ( int )tt ]= inst.realDelta * inst.scale[(int)tt] * globalScale;
	}

	//
	// implementation
	//

	private float this[ TimeType tt ]
	{get { return delta[ ( int )tt ]; }}

	void Awake()
	{
		// A second instance removes only itself, so the first one registered keeps serving the
		// static accessors.
		if ( inst )
			Destroy( this );
		else
			inst = this;
	}

	private static void Spawn()
	{
		GameObject go = new GameObject( "_AdvancedTime" );
		DontDestroyOnLoad( go );
		inst = go.AddComponent< AdvancedTime >();

		inst.realTime = Time.realtimeSinceStartup;
	}

	void FixedUpdate()
	{
		float rn = Time.realtimeSinceStartup;

		realDelta = Mathf.Clamp01( rn - realTime);

		realTime = rn;

		// For example, with a fixed timestep of 0.02, a game1 scale of 0.5, a global scale of 2
		// and a debug scale of 1, dtGame1 becomes 0.02.
		realDelta = Time.fixedDeltaTime;
		for (int i = 0; i < delta.Length; i++)
			delta[i] = realDelta * scale[i] * globalScale * _globalScaleDebug;
	}
}
