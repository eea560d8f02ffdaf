/*
 * Sub-area that forwards its enter and leave events to the GenericInputAreaRoot held in parent,
 * which the root assigns in its own Start, instead of invoking the base delegates.
 */
using UnityEngine;

namespace OBRIFEN
{
	public class GenericInputAreaChild : MonsterArea
	{
		public GenericInputAreaRoot parent;

		public override void OnMonsterEnterArea(MonsterMain mm)
		{
			parent.ProcessEnterArea(this, mm);
		}

		public override void OnMonsterLeaveArea(MonsterMain mm)
		{
			parent.ProcessExitArea(this, mm);
		}

		private void Start()
		{
		}

		private void Update()
		{
		}
	}
}
