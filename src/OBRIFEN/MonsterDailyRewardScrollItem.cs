/*
 * One reward row's title, coin, gem and spin labels, plus the scroll that fills the row.
 */
using UnityEngine;

namespace OBRIFEN {
	public class MonsterDailyRewardScrollItem : MonoBehaviour {

		public UILabel		m_LabelTitle;
		public UILabel		m_LabelCoins;
		public UILabel		m_LabelGems;
		public UILabel		m_LabelSpins;

		public MonsterDailyRewardScroll m_ParentScroll;
	}
}
