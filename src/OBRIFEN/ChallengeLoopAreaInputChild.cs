/*
 * Sub-area of a loop input root. Monster enter and leave events go to the parent root, which is
 * assigned by the root's Start, instead of to the base area handling.
 */
using UnityEngine;

namespace OBRIFEN {
public class ChallengeLoopAreaInputChild : MonsterArea {
		#region MEMBER VARIABLES
		[HideInInspector]
		public ChallengeLoopAreaInputRoot		parent;
		#endregion
		
		#region Overriden Methods
		public override void OnMonsterEnterArea(MonsterMain mm) {
			// parent is null until ChallengeLoopAreaInputRoot.Start links this child.
			parent.ProcessEnterArea(this, mm);
		}
		
		public override void OnMonsterLeaveArea(MonsterMain mm) {
			parent.ProcessExitArea(this, mm);
		}
		#endregion
		
		
		// Use this for initialization
		void Start () {
		
		}
		
		// Update is called once per frame
		void Update () {
		
		}
	}
}
