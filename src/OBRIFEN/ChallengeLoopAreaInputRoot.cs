/*
 * Groups ChallengeLoopAreaInputChild areas for a loop challenge. Start links every child back to
 * this root, picks the win area and registers the root with the track UI manager. Entering any
 * child is passed to the monster's monsterLoop, but only leaving the win area is. GetAccuracy
 * scores a monster against the win area's collider, and returns -1 unless the monster's current
 * loop input child is that area.
 */
using UnityEngine;

namespace OBRIFEN {
public class ChallengeLoopAreaInputRoot : InputArea {	
		#region MEMBER VARIABLES
		public ChallengeLoopAreaInputChild		winArea;
		public int								loopType = 0;
		public float							requiredBikeSpeed = 30.0f;
		#endregion
		
		#region Overriden Methods
		public override void Initialize3DVisualization() {
			userInterfaceElement = Singleton<MonsterTrackUIManager>.Instance.BuildLoopUIElement(gameObject);
		}
		
		public void ProcessEnterArea(ChallengeLoopAreaInputChild claic, MonsterMain mm) {
			mm.monsterLoop.OnChallengeLoopInputAreaEnter(claic);
		}
		
		public void ProcessExitArea(ChallengeLoopAreaInputChild claic, MonsterMain mm) {
			if(claic == winArea) {
				mm.monsterLoop.OnChallengeLoopInputAreaExit(claic);
			}
		}
		
		public override float GetAccuracy(MonsterMain mm) {
			if ((mm.monsterLoop.currentLoopInputChild != winArea)) {
				// -1 means the monster is not in the win area.
				return -1f;
			}
			return MonsterUtility.GetAreaAccuracy(winArea.gameObject.collider, mm.transform);
		}
		#endregion
		
		#region EDITOR GIZMO
		static string		jumpGizmoIcon = "Obstacle/TexJumpIcon.png";
		#endregion
		
		// Use this for initialization
		public override void Start () {
			ChallengeLoopAreaInputChild[] claics = GetComponentsInChildren<ChallengeLoopAreaInputChild>();
			
			for (int i = 0; i < claics.Length; ++i) {
				ChallengeLoopAreaInputChild claicIterator = claics[i];
				claicIterator.parent = this;
				// The win area is the child whose first child has the obstacle tag. If several
				// match, the last one found is kept.
				if (claicIterator.transform.childCount > 0 && claicIterator.transform.GetChild(0).tag == MonsterTrackUIManager.m_ObstacleTag) {
					winArea = claicIterator;
				}
			}
			
			Singleton<MonsterTrackUIManager>.Instance.RegisterChallengeLoop(this);
		}
		
		// Update is called once per frame
		public override void Update () {
		}
		
		#region EDITOR
		public void OnDrawGizmos() {
			Gizmos.DrawIcon(transform.position, jumpGizmoIcon, false);
		}
		#endregion
	}
}
