/*
 * Shows one mission as a point on a mission page, with an optional reward icon, a selection marker
 * and a stamp chosen by the mission's state. Initialize must run before UpdateUI because it
 * creates the reward icon that UpdateUI reads. It also hooks the icon's click so that the click is
 * raised again as OnIconClickEvent carrying this item.
 */
using UnityEngine;
using DG.Tweening;
using System;

namespace Mission
{
	public class MissionPageItem : MonoBehaviour
	{
		#region Variable

		[SerializeField]
		private UILabel title;
		[SerializeField]
		private GameObject curPoint;
		[SerializeField]
		private GameObject ongoingPoint;
		[SerializeField]
		private GameObject selectPoint;
		[SerializeField]
		private GameObject completeStamp;

		public MissionInfoData mission;
		MissionReward rewardIcon;

		#endregion

		public event Action<MissionPageItem> OnIconClickEvent;

		public void Initialize(MissionReward _prefab)
		{
			// A copy of the prefab is parented under this item at its origin with unit scale, and
			// its click is subscribed.
			rewardIcon = Instantiate<MissionReward>(_prefab);
			rewardIcon.transform.parent = this.transform;
			rewardIcon.transform.localPosition = Vector3.zero;
			rewardIcon.transform.localScale = Vector3.one;
			rewardIcon.OnIconClickEvent += OnIconClick;
		}

		public void UpdateUI(MissionInfoData info, MissionState state, string titleText, int selectMissionID)
		{
			mission = info;
			// The reward icon is shown only when REWARD_DISPLAY_OPTION is positive, and only then
			// is it filled in.
			rewardIcon.gameObject.SetActive(mission.REWARD_DISPLAY_OPTION > 0);
			if (rewardIcon.gameObject.activeSelf)
			{
				rewardIcon.UpdateUI(mission, false);
			}

			curPoint.SetActive(false);
			completeStamp.SetActive(false);
			ongoingPoint.SetActive(false);

			selectPoint.SetActive(info.MISSION_List_ID == selectMissionID);

			// None and Proceed show the ongoing point, Receive shows the complete stamp, and
			// Complete or any other state leaves curPoint, the stamp and the ongoing point hidden.
			switch (state)
			{
				case MissionState.None:
				case MissionState.Proceed:
					curPoint.SetActive(true);
					ongoingPoint.SetActive(true);
					break;
				case MissionState.Receive:
					curPoint.SetActive(true);
					completeStamp.SetActive(true);
					break;
			}

			if (title != null)
			{
				title.text = titleText;

				MissionScene missionScene = MainSystem.ui.Get<MissionScene>();

				if (missionScene != null)
				{
					Color[] titleColors = missionScene.GetMissionTitleColor();

					// Colour index 0 is used only when the state's integer value is negative;
					// every other state uses index 1.
					title.color = titleColors[(int)state < 0 ? 0 : 1];
				}
			}
		}

		/// <summary>
		/// Adds the item itself to the reward icon's parameterless click, so listeners know which
		/// point was tapped.
		/// </summary>
		void OnIconClick()
		{
			if (OnIconClickEvent != null)
			{
				OnIconClickEvent(this);
			}
		}
	}
}
