/*
 * Holds the daily challenge reward panel's open/close control and its coin, gem and spin labels.
 */
using UnityEngine;

namespace OBRIFEN {
public class MonsterDailyChallengeReward : Singleton <MonsterDailyChallengeReward> {
		
		public OpenClose	m_OpenClose;
		
		public UILabel		m_LabelValueCoin;
		public UILabel		m_LabelValueGems;
		public UILabel		m_LabelValueSpins;
	}
}
