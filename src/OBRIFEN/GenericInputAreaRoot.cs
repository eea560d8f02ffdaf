/*
 * Root of a generic input area. In Start it sets itself as parent of every GenericInputAreaChild
 * below it, takes as winArea the child whose first child carries the track UI obstacle tag, and
 * registers with MonsterTrackUIManager. Entries into any child are reported to the monster's
 * collision component, but only leaving winArea is reported as an exit. Accuracy is measured only
 * while the monster's current generic child is winArea.
 */
using UnityEngine;

namespace OBRIFEN
{
	public class GenericInputAreaRoot : InputArea
	{
		private static string jumpGizmoIcon = "Obstacle/TexJumpIcon.png";

		public string descriptor = "GenericArea";

		public GenericInputAreaChild winArea;

		public int inputGraphicsType;

		public bool accuracySpeedBoost;

		public float maxSpeedBoost = 10f;

		public void ProcessEnterArea(GenericInputAreaChild child, MonsterMain mm)
		{
			mm.monsterCollision.OnGenericAreaEnter(child);
		}

		public void ProcessExitArea(GenericInputAreaChild child, MonsterMain mm)
		{
			if (child == winArea)
			{
				mm.monsterCollision.OnGenericAreaExit(child);
			}
		}

		public override void Initialize3DVisualization()
		{
			userInterfaceElement = Singleton<MonsterTrackUIManager>.Instance.BuildLoopUIElement(winArea.gameObject);
		}

		public override float GetAccuracy(MonsterMain mm)
		{
			if (mm.monsterCollision.currentGenericChild != winArea)
			{
				// -1 marks that the monster is not in the win area.
				return -1f;
			}
			return MonsterUtility.GetAreaAccuracy(winArea.gameObject.collider, mm.transform);
		}

		public override void Start()
		{
			GenericInputAreaChild[] componentsInChildren = GetComponentsInChildren<GenericInputAreaChild>();
			for (int i = 0; i < componentsInChildren.Length; i++)
			{
				componentsInChildren[i].parent = this;
				// If several children match, the last one found becomes winArea.
				if (componentsInChildren[i].transform.childCount > 0 && componentsInChildren[i].transform.GetChild(0).tag == MonsterTrackUIManager.m_ObstacleTag)
				{
					winArea = componentsInChildren[i];
				}
			}
			Singleton<MonsterTrackUIManager>.Instance.RegisterGenericArea(this);
		}

		public override void Update()
		{
		}

		public void OnDrawGizmos()
		{
			Gizmos.DrawIcon(base.transform.position, jumpGizmoIcon, false);
		}
	}
}
