/*
 * Drives one row of the mission list, which has two faces: a locked page naming the tier needed to
 * open daily tasks, and an unlocked page filled from a daily mission entry. The daily overload of
 * UpdateUI records the entry and its state, passes the entry to the child MissionReward, and
 * lights the progress marker that matches the state. SetMissionProgress is called separately to
 * fill the counter text and bar, so the bar stays empty after UpdateUI until that call runs.
 */
using UnityEngine;
using DG.Tweening;

namespace Mission
{
	public class MissionItem : MonoBehaviour
	{
		#region Variable

		public UILabel MissionTitle;
		public UILabel MissionExpline;
		public UILabel MissionPercentage;
		public UISprite MissionProgress;

		public GameObject LockPage;

		public UISprite TierIcon;
		public UILabel Explain;

		public GameObject UnlockPage;

		/// <summary>
		/// Stays null until the daily overload of UpdateUI runs; the tier overload leaves it
		/// unchanged.
		/// </summary>
		private DailyMissionInfoData dailyMission;
		public MissionReward rewardInfo;
		

		public DailyMissionInfoData DailyMissionInfo { get { return dailyMission; } }

        public int maximumValue = default;

		public int currentValue = default;
		public bool isButtonLock = default;

		public bool isDelayed;

		MissionState curState = MissionState.None;
		MissionGroupType missionGroupType = MissionGroupType.DarkMission;

		#endregion

		public void UpdateUI(TierProperty property)
		{
			// The tier overload only swaps pages and sets the tier icon and text, leaving the
			// stored mission, state and button lock as they were.
			LockPage.SetActive(true);
			UnlockPage.SetActive(false);

			TierIcon.spriteName = StringTable.GetTierSprite((int)property.TIER_ID);
			Explain.text = string.Format(StringTable.Get("MISSION_DAILY_TASK_CLOSE"), StringTable.GetTierName((int)property.TIER_ID));
		}

		public void UpdateUI(DailyMissionInfoData info, MissionState state)
		{
			LockPage.SetActive(false);
			UnlockPage.SetActive(true);

			dailyMission = info;
			missionGroupType = MissionGroupType.DailyMission;
			curState = state;

			gameObject.SetActive(true);

			MissionTitle.text = info.Title;
			MissionExpline.text = info.Explain;
			MissionProgress.fillAmount = 0;

			rewardInfo.UpdateUI(info, true);

			// Every marker is cleared first so a reused row never keeps an earlier state's marker;
			// a state outside the four cases leaves all of them hidden.
			for (int i = 0; i < progressed.Length; i++)
			{
				progressed[i].SetActive(false);
			}
			switch (state)
			{
				case MissionState.None:
					progressed[0].SetActive(true);
					break;
				case MissionState.Proceed:
					progressed[1].SetActive(true);
					break;
				case MissionState.Complete:
					progressed[2].SetActive(true);
					break;
				case MissionState.Receive:
					progressed[3].SetActive(true);
					break;
			}
			isButtonLock = false;
		}

		/// <summary>
		/// Indexed by state: 0 None, 1 Proceed, 2 Complete, 3 Receive, so it needs at least four
		/// entries.
		/// </summary>
		[SerializeField]
		GameObject[] progressed;

		public void SetMissionProgress(int current, int maximum)
		{
			maximumValue = maximum;
			currentValue = current;

			MissionPercentage.text = string.Format("{0} / {1}", current, maximum);

			// Example: 3 of 10 shows "3 / 10" and fills 0.3; a maximum of 0 returns here before
			// the division and leaves the bar empty.
			if (current == 0 || maximum == 0)
			{
				MissionProgress.fillAmount = 0f;
				return;
			}
			MissionProgress.fillAmount = (float)current / (float)maximum;
		}
	}
}
