/*
 * Lists upcoming daily challenge rewards in a wrapping scroll view and starts the chosen race from
 * it. OpenScreen stores the pressed button and the race selection state and opens the panel;
 * OnPlay closes the panel and passes that button on, so OpenScreen must run first. Every enable
 * rebuilds the list. Each frame, Play is hidden while the day is won and the progression is not
 * waiting to start.
 */
using UnityEngine;

namespace OBRIFEN {
	public class MonsterDailyRewardScroll : MonoBehaviour {

		public UIWrapContent	m_Wrap;
		public UIScrollView		m_ScrollView;

		public OpenClose		m_OpenClose;

		private MenuButtonBaseScript	 			m_Button;
		private MenuRaceSelectionStateScript		m_RaceSelectionScript;

		public GameObject		m_PlayButton;

		public int				m_DayOffset		= 90;

		void OnEnable(){

			Rebuild();

		}

		public void OpenScreen(MenuButtonBaseScript button, MenuRaceSelectionStateScript raceSelectionScript){
			m_Button 				= button;
			m_RaceSelectionScript 	= raceSelectionScript;

			m_OpenClose.Open();
		}

		public void OnPlay(){
			m_OpenClose.Close();

			m_RaceSelectionScript.OnButtonPressed(m_Button.gameObject);
		}

		public void Update(){

			bool isWaitingNextDay = !Singleton<MonsterProfileManager>.Instance.activeProfile.dailyProgression.waitingToStart
									&& Singleton<MonsterProfileManager>.Instance.activeProfile.dailyProgression.dayWon;

			m_PlayButton.gameObject.SetActive(!isWaitingNextDay);
		}


		public void OnWrapInitializeItem(GameObject go, int wrapIndex, int realIndex) {

			MonsterDailyRewardScrollItem item = go.GetComponent<MonsterDailyRewardScrollItem>();

			item.m_ParentScroll = this;

			// Day number
			int day = Singleton<MonsterProfileManager>.Instance.activeProfile.dailyProgression.progress + 1 + realIndex;

			string t = MonsterUtility.Localize("General/loc_dailychallenge_reward_item_title");

			item.m_LabelTitle.text = t.Replace("[NUMBER]", day.ToString());

			// Rewards
			int coins = Singleton<MonsterDailyRaceManager>.Instance.m_RewardCoins.GetReward(day);
			int gems = Singleton<MonsterDailyRaceManager>.Instance.m_RewardGems.GetReward(day);
			int spins = Singleton<MonsterDailyRaceManager>.Instance.m_RewardSpins.GetReward(day);

			item.m_LabelCoins.text = coins.ToString();
			item.m_LabelGems.text  = gems.ToString();
			item.m_LabelSpins.text = spins.ToString();
		}

		public void Rebuild(){
			m_Wrap.onInitializeItem = OnWrapInitializeItem;

			m_Wrap.minIndex = 0;
			// Item indices are limited to the range 0 to m_DayOffset.
			m_Wrap.maxIndex = m_DayOffset; 

			m_Wrap.SortBasedOnScrollMovement();
            m_ScrollView.ResetPosition();
            m_Wrap.ResetChildPositions();
			m_Wrap.WrapContent();

			// Scroll to top
			Vector3 vec = new Vector3((int)100*0.05f, m_ScrollView.transform.localPosition.y, 0);

			// Springs the scroll view to x = 5 at its current height, with strength 3.
			SpringPanel.Begin(m_ScrollView.gameObject, vec, 3);

		}
	}
}
