/*
 * Trigger area for a loop challenge. Base area handling runs first, and then the monster's
 * monsterLoop is told when the monster enters or leaves this area. A gizmo icon marks the area in
 * the editor.
 */
using UnityEngine;

namespace OBRIFEN {
	public class ChallengeLoopArea : MonsterArea {
		public int loopType = 0;
		public GameObject		m_LoopStartPosition;
		public float			requiredPassSpeed = 30.0f;
		
		
		
		
		
		#region Overriden Methods
		public override void OnMonsterEnterArea(MonsterMain mm) {
			base.OnMonsterEnterArea(mm);
			mm.monsterLoop.OnChallengeLoopAreaEnter(this);			
		}
		
		public override void OnMonsterLeaveArea(MonsterMain mm) {
			base.OnMonsterLeaveArea(mm);
			mm.monsterLoop.OnChallengeLoopAreaExit(this);
		}
		#endregion


		#region Editor
		static string		jumpGizmoIcon = "Obstacle/TexJumpIcon.png";
		#endregion
		
				
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}
		
		#region EDITOR GIZMO
		public override void OnDrawGizmos() {
			Gizmos.DrawIcon(transform.position, jumpGizmoIcon, false);
		}
		#endregion
	}
}
