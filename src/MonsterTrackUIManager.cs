/*
 * Builds and drives the 3D track guidance for the player racer: a floating indicator that follows
 * the racer, dotted jump arcs, and icons for jumps, stunts, loops and generic input areas. Track
 * objects register into the typed lists, then InitializeTrack merges them into allAreasList sorted
 * by z, builds one arc per jump obstacle and picks the first area past the start lane. During the
 * race OnGenericPress steps through that list and tells the indicator which icon comes next, while
 * Update and LateUpdate show and place the indicator. Cleanup destroys what was built and empties
 * the lists.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System;

public class MonsterTrackUIManager : Singleton<MonsterTrackUIManager> 
{	
	public GameObject playerIndicatorPrefab;

	public GameObject curveElementPrefab;
	public GameObject stuntElementPrefab;
	public GameObject stuntFailableElementPrefab;
	public GameObject jumpElementPrefab;
	public GameObject boostLoopElementPrefab;

	[HideInInspector]
	public MonsterIndicator3DPlayerTarget playerIndicator = null;

	/// <summary>
	/// Uniform scale given to the indicator and to every track icon placed by ApplyOffset.
	/// </summary>
	public float scaleOverride = 2.15f;
	/// <summary>
	/// Added to the racer position for the indicator and to icon positions, so icons line up with
	/// where the indicator floats.
	/// </summary>
	public Vector3 playerIndicatorOffset = new Vector3(4.3f, -1.8f, 1);

	public float uiElementfadeOutTime = 0.3f;
	public float curveUIResolution = 4;

	/// <summary>
	/// BuildCurve overwrites this with 0.1 before sampling, so any inspector value only lasts until
	/// the first curve is built.
	/// </summary>
	public float curveResolution = 4;

	/// <summary>
	/// Filled by the Register methods before InitializeTrack; jumpObstaclesList is reordered by z
	/// there, so curve indices follow track order.
	/// </summary>
	public List<ObstacleRootScript> jumpObstaclesList = new List<ObstacleRootScript>();
	public List<MonsterStuntAreaRoot> stuntAreasList = new List<MonsterStuntAreaRoot>();
	public List<OBRIFEN.ChallengeLoopAreaInputRoot> loopAreaList = new List<OBRIFEN.ChallengeLoopAreaInputRoot>();
	public List<OBRIFEN.GenericInputAreaRoot> genericAreaList = new List<OBRIFEN.GenericInputAreaRoot>();
	/// <summary>
	/// Icons created by the Build*UIElement methods, kept so Cleanup can destroy them.
	/// </summary>
	private List<MonsterTrackUIElement> trackUIElementList = new List<MonsterTrackUIElement>();

	/// <summary>
	/// One entry in the ordered list of input areas: the object whose z decides its place in the
	/// sequence and the icon type shown when it is next.
	/// </summary>
	[System.Serializable]
	public class GenericArea
	{
		public GameObject go;
		public MonsterIndicator3DPlayerTarget.DisplayIcon m_Type = MonsterIndicator3DPlayerTarget.DisplayIcon.Jump;

		public GenericArea( OBRIFEN.GenericInputAreaRoot giar )
		{
			m_Type = MonsterIndicator3DPlayerTarget.DisplayIcon.BoostLoop;
			go = giar.gameObject;
		}

		public GenericArea( OBRIFEN.ChallengeLoopAreaInputRoot clair )
		{
			m_Type = MonsterIndicator3DPlayerTarget.DisplayIcon.BoostLoop;
			go = clair.gameObject;
		}

		public GenericArea( ObstacleRootScript ors )
		{
			m_Type = MonsterIndicator3DPlayerTarget.DisplayIcon.Jump;
			go = ors.gameObject;
		}

		/// <summary>
		/// Stunts that crash on failure get the failable icon; every other stunt area gets the
		/// plain stunt icon.
		/// </summary>
		public GenericArea( MonsterStuntAreaChild msac )
		{
			if ( msac.parent.crashOnfail )
			{
				m_Type = MonsterIndicator3DPlayerTarget.DisplayIcon.FailableStunt;
			}
			else if ( msac.parent.startArea == msac )
			{
				m_Type = MonsterIndicator3DPlayerTarget.DisplayIcon.Stunt;
			}
			else
			{
				m_Type = MonsterIndicator3DPlayerTarget.DisplayIcon.Stunt;
			}
			go = msac.gameObject;
		}
	}

	/// <summary>
	/// Built by InitializeTrack and sorted by z; currentGenericAreaIdx indexes into it.
	/// </summary>
	public List<GenericArea> allAreasList = new List<GenericArea>();

	public static string m_ObstacleTag = "PlayerInteract";

	/// <summary>
	/// Lane start position of the player; ApplyOffset uses only its x so every icon sits in the
	/// player's lane.
	/// </summary>
	public Vector3 playerLane = new Vector3();
	
	public GenericArea currentGenericArea;
	/// <summary>
	/// Moved forward by one on each GoToNextArea; it can pass the end of allAreasList, which then
	/// leaves no current area.
	/// </summary>
	int currentGenericAreaIdx = 0;
	public bool stuntactive = false;

	/// <summary>
	/// Reparents a pressed icon under the indicator's element group so it moves with the racer from
	/// then on.
	/// </summary>
	public void OnElementPress( MonsterTrackUIElement mtuie, float acc )
	{
		mtuie.transform.parent = Singleton<MonsterTrackUIManager>.Instance.playerIndicator.parentedElementsGroup.transform;
		mtuie.transform.localScale = mtuie.transform.localScale;
		// At or above the race manager's rounded accuracy threshold the icon snaps to the centre
		// of the group.
		if ( acc >= Singleton<RaceManager>.Instance.scoreAccuracyRoundTo100 )
		{
			mtuie.transform.localPosition = Vector3.zero;
		}
	}

	/// <summary>
	/// Keeps at most one arc visible: the previous arc is hidden before the new one is shown. The
	/// same arc again is a no-op, and null just hides the current one.
	/// </summary>
	public void ActivateJumpCurve( Monster3DCurveVisualization curve )
	{
		if ( curve != null && curve == currentCurve )
		{
			return;
		}

		if ( currentCurve != null )
		{
			currentCurve.Deactivate();
		}
		currentCurve = curve;
		if ( curve != null )
		{
			curve.Activate();
		}
	}

	/// <summary>
	/// Advances the area sequence and plays the indicator's particle effect for the press.
	/// </summary>
	public void OnGenericPress( MonsterMain mm )
	{
		GoToNextArea();
		playerIndicator.TriggerParticle();
	}

	/// <summary>
	/// Registration only appends; the order is fixed later when InitializeTrack sorts by z.
	/// </summary>
	public void RegisterStuntArea( MonsterStuntAreaRoot msar )
	{
		stuntAreasList.Add( msar );
	}

	public void RegisterGenericArea( OBRIFEN.GenericInputAreaRoot giar )
	{
		genericAreaList.Add( giar );
	}

	public void RegisterJump( ObstacleRootScript ors )
	{
		jumpObstaclesList.Add( ors );
	}

	public void RegisterChallengeLoop( OBRIFEN.ChallengeLoopAreaInputRoot clair )
	{
		loopAreaList.Add( clair );
	}

	/// <summary>
	/// Shows the UI icons of the stunts linked to this jump; stunts without an icon are skipped.
	/// </summary>
	void InitStunts( ObstacleRootScript ors )
	{
		for ( int i = 0; i < ors.linkedStuntList.Count; i++ )
		{
			MonsterStuntAreaRoot stunt = ors.linkedStuntList[ i ];
			if ( stunt.userInterfaceElement )
			{
				stunt.userInterfaceElement.gameObject.SetActive( true );
			}
		}
	}

	/// <summary>
	/// Puts each linked stunt icon on the arc where its start area falls inside the current sample
	/// step. Example: samples at z 40 and 40.1 with a stunt starting at z 40.05 place its icon at z
	/// 40.05 plus offset z, arc height plus offset y, lane x plus offset x.
	/// </summary>
	void PositionStunt( ObstacleRootScript ors, Vector3 prevpos, Vector3 curvepos, Vector3 lanepos )
	{
		for ( int i = 0; i < ors.linkedStuntList.Count; i++ )
		{
			Vector3 stuntpos = ors.linkedStuntList[ i ].startArea.transform.position;

			if ( ors.linkedStuntList[ i ].userInterfaceElement == null )
			{
				continue;
			}
			if ( stuntpos.z >= prevpos.z && stuntpos.z <= curvepos.z )
			{				
				var newPos = stuntpos;
				newPos.z += Instance.playerIndicatorOffset.z;
				newPos.y = curvepos.y + Instance.playerIndicatorOffset.y;
				newPos.x = lanepos.x + Instance.playerIndicatorOffset.x;

				ors.linkedStuntList[ i ].userInterfaceElement.transform.position = newPos;
			}
		}
	}


	/// <summary>
	/// Samples the jump's height curve from the jump-off ground point, drops a dot prefab about
	/// every 2 units of travel, places linked stunt icons on the arc, then lifts any icon that
	/// ended below the terrain. The arc is kept in builtCurvesList so Cleanup can free it.
	/// </summary>
	public Monster3DCurveVisualization BuildCurve( ObstacleRootScript ors, MonsterJump mj, Vector3 playerpos, Vector3 laneInitialPos, int idx )
	{
		InitStunts( ors );

		var groundPosition = ors.GetJumpOffPointOnGround();
		float lanex = laneInitialPos.x;
		var curveViz = new Monster3DCurveVisualization( this.gameObject.transform, "Curve" + idx.ToString() );
		builtCurvesList.Add( curveViz );
		float maxtime = mj.GetMaxTime();

		Vector3 lastpos = groundPosition;

		curveResolution = 0.1f;

		var disp = 0.0f;

		// The loop variable is both the time passed to the curve field and the forward z offset
		// from the jump-off point.
		for ( float i = 0; i < maxtime; i += curveResolution )
		{
			disp += curveResolution;

			var show = false;

			// disp grows by 0.1 per sample and resets at 2.0, so roughly every twentieth sample
			// gets a visible dot.
			if ( disp >= 2.0f )
			{
				disp = 0.0f;
				show = true;
			}
			float height = mj.jumpCurveField.GetValue( i, mj.speed );
			Vector3 nextpos = new Vector3( lanex, height, i );
			nextpos += groundPosition;
			// x is set again after adding groundPosition so the arc stays exactly in the lane x,
			// not lane x plus the ground x.
			nextpos.x = lanex; //avoid errors

			if ( show )
			{
				var element = Instantiate( curveElementPrefab ) as GameObject;
				curveViz.AddElement( element );

				curvelements++;
				
				element.transform.position = nextpos;
			}

			PositionStunt( ors, lastpos, nextpos, laneInitialPos );
			lastpos = nextpos;

			bool exit = false;
			// The terrain test only starts after 5 units, so the arc is not cut at its own
			// take-off; it stops at the first sample found below the ground.
			if ( i > 5.0f )
			{
				RaycastHit outhit = new RaycastHit();
				if ( MonsterUtility.RayCastTerrainGround( nextpos, 1000, ref outhit ) )
				{
					float dist = ( nextpos.y - outhit.point.y );
					if ( dist < 0.0f )
					{
						exit = true;
					}
				}
			}
			if ( exit )
			{
				break;
			}
		}

		// Second pass: each stunt icon whose offset-free height would sit under the terrain is
		// moved onto the ground hit.
		for ( int i = 0; i < ors.linkedStuntList.Count; i++ )
		{
			MonsterStuntAreaRoot stunt = ors.linkedStuntList[ i ];

			if ( stunt.userInterfaceElement == null )
			{
				continue;
			}

			Vector3 groundpos = Vector3.zero;
			RaycastHit outhit = new RaycastHit();
			// If the ray misses, groundpos stays at the origin.
			if ( MonsterUtility.RayCastTerrainGround( stunt.userInterfaceElement.transform.position, 100.0f, ref outhit ) )
			{
				groundpos = ( outhit.point );
			}

			Vector3 buildpos = new Vector3();

			buildpos.z = Instance.playerIndicatorOffset.z;
			buildpos.y = Instance.playerIndicatorOffset.y;
			buildpos.x = Instance.playerIndicatorOffset.x;

			if ( groundpos.y > stunt.userInterfaceElement.transform.position.y - Instance.playerIndicatorOffset.y )
			{
				Vector3 fixpos = stunt.userInterfaceElement.transform.position;
				fixpos.y = groundpos.y;
				fixpos.z = groundpos.z;
				// The indicator offset is turned into the ground's frame, so on a slope the icon
				// keeps the same relative placement as on flat ground.
				fixpos += AlignVector( buildpos, outhit.normal, stunt.transform.right );
				stunt.userInterfaceElement.transform.position = fixpos;
			}
		}

		return curveViz;
	}

	/// <summary>
	/// Rotates v into a frame whose forward is up crossed with minus right. Example: up (0,1,0) and
	/// right (1,0,0) give forward (0,0,1), the identity frame, so v comes back unchanged.
	/// </summary>
	public static Vector3 AlignVector( Vector3 v, Vector3 up, Vector3 right )
	{
		var axis = Vector3.Cross( up, -right );
		var rotation = Quaternion.identity;
		rotation.SetLookRotation( axis, up );
		var anew = rotation * v;

		return anew;
	}

	/// <summary>
	/// Moves the element to the ground point hit by a 100-unit terrain ray; with no hit it stays
	/// where it was.
	/// </summary>
	void AlignObjectToGround( GameObject element )
	{
		RaycastHit outhit = new RaycastHit();
		if ( MonsterUtility.RayCastTerrainGround( element.transform.position, 100.0f, ref outhit ) )
		{
			Vector3 aimpoint = outhit.point;

			var axis = Vector3.Cross( outhit.normal, -element.transform.right );
			Quaternion.identity.SetLookRotation( axis, outhit.normal );

			element.transform.position = aimpoint;
		}
	}

	/// <summary>
	/// Example: position (10,3,50), lane x 2 and offset (4.3,-1.8,1) give (6.3,1.2,51); the scale
	/// becomes scaleOverride on all axes.
	/// </summary>
	public void ApplyOffset( GameObject o )
	{
		Vector3 newPos = o.transform.position;
		newPos.x = playerLane.x;
		newPos += playerIndicatorOffset;
		o.transform.position = newPos;
		o.transform.localScale = new Vector3( scaleOverride, scaleOverride, scaleOverride );
	}


	/// <summary>
	/// Instantiates the prefab at the target's position and returns its MonsterTrackUIElement
	/// component.
	/// </summary>
	MonsterTrackUIElement BuildTrackUIElement( GameObject target, GameObject prefab )
	{
		GameObject go = Instantiate( prefab ) as GameObject;
		go.transform.position = target.transform.position;
		MonsterTrackUIElement mtue = go.GetComponent<MonsterTrackUIElement>();

		return mtue;
	}

	/// <summary>
	/// Order matters: grounding must come before ApplyOffset or the offset would be lost when
	/// snapping to the hit point. Reparenting last keeps the world position computed here.
	/// </summary>
	void BuildTrackUIElementFinalize( GameObject target, MonsterTrackUIElement element )
	{
		AlignObjectToGround( element.gameObject );
		ApplyOffset( element.gameObject );
		element.transform.parent = target.transform.parent;
	}

	public MonsterTrackUIElement BuildLoopUIElement( GameObject obj )
	{
		var ui = BuildTrackUIElement( obj.gameObject, boostLoopElementPrefab );
		BuildTrackUIElementFinalize( obj.gameObject, ui );
		trackUIElementList.Add( ui );

		return ui;
	}

	public MonsterTrackUIElement BuildStuntUIElement( MonsterStuntAreaRoot msar )
	{
		var ui = BuildTrackUIElement( msar.startArea.gameObject, stuntElementPrefab );
		BuildTrackUIElementFinalize( msar.startArea.gameObject, ui );
		trackUIElementList.Add( ui );

		return ui;
	}

	public MonsterTrackUIElement BuildFailableStuntUIElement( MonsterStuntAreaRoot msar )
	{
		var ui = BuildTrackUIElement( msar.startArea.gameObject, stuntFailableElementPrefab );
		BuildTrackUIElementFinalize( msar.startArea.gameObject, ui );
		trackUIElementList.Add( ui );
		
		return ui;
	}

	public MonsterTrackUIElement BuildJumpUIElement( ObstacleRootScript ors )
	{
		var ui = BuildTrackUIElement( ors.winJumpArea.gameObject, jumpElementPrefab );
		BuildTrackUIElementFinalize( ors.winJumpArea.gameObject, ui );
		trackUIElementList.Add( ui );
		
		return ui;
	}

	/// <summary>
	/// Uses the jump prefab for generic areas.
	/// </summary>
	public MonsterTrackUIElement BuildGenericUIElement(GameObject obj  )
	{
		var ui = BuildTrackUIElement( obj, jumpElementPrefab );
		BuildTrackUIElementFinalize( obj.gameObject, ui );
		trackUIElementList.Add( ui );
		
		return ui;
	}

	/// <summary>
	/// Destroys built icons and arc objects and empties every registration list, so areas must
	/// register again before the next InitializeTrack.
	/// </summary>
	public void Cleanup()
	{
		foreach ( var t in trackUIElementList )
		{
			UnityEngine.Object.Destroy( t.gameObject );
		}
		trackUIElementList.Clear();
		for( int i = 0 ; i < builtCurvesList.Count; i ++ )
		{
			builtCurvesList[ i ].Clear();
		}
		builtCurvesList.Clear();
		stuntAreasList.Clear();
		jumpObstaclesList.Clear();
		loopAreaList.Clear();
		genericAreaList.Clear();

		allAreasList.Clear();
	}

	/// <summary>
	/// Picks the first area, in z order, at or past the start lane. Example: areas at z 5, 40 and
	/// 90 with the lane at 20 select index 1.
	/// </summary>
	public void FindFirstArea()
	{
		for( int idx = 0; idx < allAreasList.Count; idx++ )
		{
			GenericArea ga = allAreasList[idx];
			if ( ga.go.transform.position.z < Singleton<RaceManager>.Instance.startLanePosition.position.z)
			{
				continue;
			}
			currentGenericArea = ga;
			currentGenericAreaIdx = idx;
			break;
		}
		if ( currentGenericArea != null )
		{
			playerIndicator.SetNextType( currentGenericArea.m_Type );
		}
	}

	/// <summary>
	/// Example: with 3 areas and index 2, the index becomes 3, which is not below the count, so
	/// there is no current area and the indicator is told none remain.
	/// </summary>
	public void GoToNextArea()
	{
		++currentGenericAreaIdx;
		
		if ( allAreasList.Count > currentGenericAreaIdx )
		{
			currentGenericArea = allAreasList[ currentGenericAreaIdx ];
		}
		else
		{
			currentGenericArea = null;
		}

		if ( currentGenericArea != null )
		{
			playerIndicator.SetNextType( currentGenericArea.m_Type );
		}
		else
		{
			playerIndicator.NoMoreAreas();
		}
	}

	/// <summary>
	/// Every arc built by BuildCurve, freed by Cleanup.
	/// </summary>
	List<Monster3DCurveVisualization> builtCurvesList = new List<Monster3DCurveVisualization>();
	/// <summary>
	/// The one arc shown now, if any; only ActivateJumpCurve changes it.
	/// </summary>
	Monster3DCurveVisualization currentCurve = null;
	
	/// <summary>
	/// One jump arc: a holder object with its dot objects under it, so turning the holder on or off
	/// shows or hides the whole arc.
	/// </summary>
	public class Monster3DCurveVisualization
	{
		public bool active = false;
		public GameObject go = null;
		public List<GameObject> instancedElements = new List<GameObject>();
		
		public Monster3DCurveVisualization( Transform parent, string name )
		{
			go = new GameObject( name );
			go.transform.parent = parent;
			go.transform.localPosition = Vector3.zero;
			// Starts hidden; ActivateJumpCurve turns it on when needed.
			go.SetActive( false );
		}
		
		/// <summary>
		/// Destroys the dots and then the holder; the object is not reused afterwards.
		/// </summary>
		public void Clear()
		{
			for( int i =0; i < instancedElements.Count; i++ )
			{
				GameObject.Destroy( instancedElements[ i ] );
			}
			instancedElements.Clear();
			GameObject.Destroy( go );
		}
		
		/// <summary>
		/// Dots are activated, then hidden or shown through their inactive or active holder.
		/// </summary>
		public void AddElement( GameObject element )
		{
			instancedElements.Add( element );
			element.SetActive( true );
			element.transform.parent = go.transform;
		}
		
		public void Activate()
		{
			active = true;
			if ( go )
			{
				go.SetActive( active );
			}
		}
		
		public void Deactivate()
		{
			active = false;
			if ( go )
			{
				go.SetActive( active );
			}
		}
	} 

	/// <summary>
	/// Counts dots placed by BuildCurve over all builds; Cleanup does not reset it.
	/// </summary>
	public int curvelements = 0;

	/// <summary>
	/// Needs the player racer and the registered areas before it runs. It builds the indicator
	/// first, since FindFirstArea at the end calls into it.
	/// </summary>
	public void InitializeTrack()
	{
		//2D Setup has no use for ui path
		if ( !this.enabled )
		{
			return;
		}

		// With the 2D obstacle indicator this 3D path is not built.
		if ( Singleton<GameManager>.Instance.obstacleIndicator2D )
		{
			return;
		}

		var player = Singleton<RaceManager>.Instance.GetPlayerRacer();
		playerLane = player.monsterWaypoint.GetInitialPosition();

		InitializePlayerIndicator( player );

		jumpObstaclesList = jumpObstaclesList.OrderBy( ( ObstacleRootScript ors ) => ors.transform.position.z ).ToList();

		float maxspeed = 0.0f;

		// Combined stats are computed here so maxRunSpeed is current before the arcs are sized.
		player.monsterStats.CombineStats();
		
		//at this point monster current stats = player maxRunSpeed, modifiers are not taken into account
		maxspeed = player.monsterStats.combinedStats.maxRunSpeed.value;

		for ( int i = 0; i < jumpObstaclesList.Count; i++ )
		{
			var ors = jumpObstaclesList[ i ];
			ors.Initialize3DVisualization();
			allAreasList.Add( new GenericArea( ors ) );
		}
		
		for ( int i = 0; i < stuntAreasList.Count; i++ )
		{
			var ors = stuntAreasList[ i ];
			ors.Initialize3DVisualization();
			allAreasList.Add( new GenericArea( ors.startArea ) );
		}

		for( int i = 0; i < loopAreaList.Count; i++ )
		{
			var o = loopAreaList[ i ];
			o.Initialize3DVisualization();
			allAreasList.Add( new GenericArea( o ) );
		}

		for( int i = 0; i < genericAreaList.Count; i++ )
		{
			var o = genericAreaList[ i ];
			o.Initialize3DVisualization();
			allAreasList.Add( new GenericArea( o ) );
		}


		for ( int i = 0; i < jumpObstaclesList.Count; i++ )
		{
			var ors = jumpObstaclesList[ i ];
			if ( ors.winJumpArea.jumpPrefab == null )
			{
				Utility.EditorMessage( ors.winJumpArea.gameObject, "Missing jump", "Area is missing jump curve prefab!", true );
				continue;
			}
			// The curve is fetched for the speed divided by the global speed modifier. Example:
			// max speed 30 and modifier 1.5 request the curve for 20, while Setup below gets 30.
			var anim = ors.winJumpArea.jumpPrefab.GetJumpCurve( maxspeed / Singleton<GameManager>.Instance.globalModifiers.speedModifier );

			var mj = new MonsterJump( anim );
			
			mj.Setup( maxspeed );
			var mtuic = BuildCurve( ors, mj, player.transform.position, playerLane, i );

			ors.uiCurve = mtuic;
			// Each arc is stored on its obstacle and hidden until ActivateJumpCurve shows it.
			mtuic.Deactivate();
		}

		// Sorting merges jumps, stunts, loops and generic areas into one sequence by track
		// position, which GoToNextArea walks.
		allAreasList = allAreasList.OrderBy( ( GenericArea ors ) => ors.go.transform.position.z ).ToList();

		FindFirstArea();

		Singleton<UIManager>.Instance.OnMonsterTrackUIInitialized();
	}

	// Use this for initialization
	void Start()
	{
	}

	/// <summary>
	/// Creates a fresh indicator from the prefab, replacing the old component, and sets its scale,
	/// offset and bracket mode. Without a prefab it logs and keeps the current indicator.
	/// </summary>
	public void InitializePlayerIndicator( MonsterMain player )
	{
		if ( playerIndicatorPrefab == null )
		{
			Debug.LogError( "Player Indicator Prefab not set!" );
			return;
		}
		var go = Instantiate( playerIndicatorPrefab ) as GameObject;
		
		if ( go == null )
		{
			Debug.LogError( "Player Indicator Prefab cant be instantiated!" );
		}
		
		if ( playerIndicator )
		{
			Destroy( playerIndicator );
			playerIndicator = null;
		}
		playerIndicator = go.GetComponent<MonsterIndicator3DPlayerTarget>();

		playerIndicator.transform.localScale = new Vector3( scaleOverride, scaleOverride, scaleOverride );

		playerIndicator.transform.localPosition= playerIndicatorOffset ;

		var istimedrace = false;

		// Debug mode takes the challenge flag from the settings; otherwise a track of Type
		// Challenge counts as timed.
		if ( Singleton<GameManager>.Instance.debugMode )
		{
			var s = Settings.current;
			istimedrace = s.challengeTrack;
		}
		else
		{
			if ( Singleton<RaceManager>.Instance.currentRaceSetupData.track.Type == "Challenge" )
			{
				istimedrace = true;
			}
		}
		
		if ( istimedrace )
		{
			playerIndicator.SetBracketDynamic( true );
		}
		else
		{
			playerIndicator.SetBracketDynamic( false );
		}
	}	

	public void SetCurrentAccuracy( float acc )
	{
		playerIndicator.SetAccuracy( acc );
	}


	/// <summary>
	/// Seconds left before the indicator may show again; counted down in UpdatePlayerIndicator.
	/// </summary>
	public float forcedisableindicator = 0.0f;
	
	public void DisableIndicatorForSeconds( float s )
	{
		forcedisableindicator = s;
	}
	
	/// <summary>
	/// Shows the indicator only when the race manager allows it, the disable timer has run out and
	/// the racer is not in a loop sequence. Example: DisableIndicatorForSeconds(1.5) at 60 frames
	/// per second hides it for about 90 frames.
	/// </summary>
	public void UpdatePlayerIndicator()
	{
		if ( playerIndicator == null )
		{
			return;
		}

		if ( forcedisableindicator > 0.0f )
		{
			forcedisableindicator -= Time.deltaTime;
		}
		
		var canshowinstant = false;

		if ( Singleton<RaceManager>.Instance && Singleton<RaceManager>.Instance.CanShowIndicator && forcedisableindicator <= 0.0f )
		{
			canshowinstant = true;
		}
		else
		{
			canshowinstant = false;
		}

		if ( Singleton<RaceManager>.Instance.GetPlayerRacer().monsterLoop.currentLoopSequenceArea )
		{
			canshowinstant = false;
		}


		playerIndicator._SetActive( canshowinstant );
	}

	/// <summary>
	/// Runs after Update, so the indicator follows the racer's position for this frame: the front
	/// tire during loop sequences, the racer root otherwise.
	/// </summary>
	void LateUpdate()
	{
		if ( playerIndicator )
		{
			var pm = Singleton<RaceManager>.Instance.GetPlayerRacer();
			if ( pm )
			{
				if ( pm.monsterLoop.currentLoopSequenceArea )
				{
					playerIndicator.transform.position = pm.GetPlayerVehicleFrontTirePosition() + playerIndicatorOffset;
				}
				else
				{
					playerIndicator.transform.position = pm.transform.position + playerIndicatorOffset;
				}
			}
		}
	}

	// Update is called once per frame
	void Update()
	{
		UpdatePlayerIndicator();
	}
}
