/*
 * A popup that lists the cards a mission reward lets the user pick from, and claims the reward for
 * the chosen card. Each static Show variant creates the popup and caches the pick count. It then
 * takes the mission code and type from the group mission when the wrapper is in the Receive state,
 * and from the current mission otherwise. Clicking a card opens CardInfoPopup, whose select
 * callback runs the matching reward request (standard, PvE or join). On success that request
 * applies the rewards to the user, reports them and closes the popup. On failure it just closes
 * the popup.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MissionSelectCardPack : BasePopup
{
	[SerializeField]
	private MissionSelectCardItem listAreaPrefab;

	[SerializeField]
	private UIPanel scrollView;

	[SerializeField]
	private UIGrid listAreaGrid;

	[SerializeField]
	private UILabel title;

	[SerializeField]
	private GameObject descToggle;

	[SerializeField]
	private UILabel descLabel;

	[SerializeField]
	private GameObject emptyToggle;

	/// <summary>
	/// Raised by OnPackClick; each Show variant sets it to open the card info popup for the clicked
	/// item.
	/// </summary>
	public Action<MissionSelectCardItem> OnReceiveClickEvent;

	/// <summary>
	/// Receives the card id, the constant 6 and the cached count after a successful standard or PvE
	/// claim.
	/// </summary>
	public Action<int, int, int> onRewardReceiveEvent;

	private IList<int> PickCardList;

	private int PickCardListCount;

	private int missionCode;

	private int missionType;

	private int chapterID;

	/// <summary>
	/// The number of cards granted, copied from the wrapper and passed on to the reward report.
	/// </summary>
	private int cacheCardCount;

	/// <summary>
	/// Puts the scroll panel one depth above the parent popup so the list draws on top. It then
	/// stores the list and count and builds the entries.
	/// </summary>
	public void UpdateUI(IList<int> cardList, int count)
	{
		scrollView.depth = base.parent.Depth + 1;
		PickCardList = cardList;
		PickCardListCount = count;
		UpdateList();
	}

	public void UpdateUI(int pickId, int count)
	{
		UpdateUI(GameBridge.GetPickCardIdList(pickId), count);
		UpdateTitleUI(pickId, count);
		UpdateDescUI("CHOICE_CARD_MSG");
	}

	public void UpdateTitleUI(string _title)
	{
		title.text = _title;
	}

	/// <summary>
	/// Produces "&lt;pick name&gt; X &lt;count&gt;", for example "... X 3" for a count of 3.
	/// </summary>
	public void UpdateTitleUI(int _pickId, int _count)
	{
		title.text = $"{StringTable.Get($"PICK_ID_{_pickId}")} X {_count}";
	}

	public void UpdateDescUI(string _key)
	{
		descLabel.text = StringTable.Get(_key);
	}

	/// <summary>
	/// An empty list hides the description and shows the empty notice; any entries reverse that.
	/// </summary>
	public void UpdateEmptyUI()
	{
		descToggle.SetActive(PickCardList.Count > 0);
		emptyToggle.SetActive(PickCardList.Count <= 0);
	}

	/// <summary>
	/// Adds one item per card id under the grid, and existing children are left in place.
	/// </summary>
	private void UpdateList()
	{
		for (int i = 0; i < PickCardList.Count; i++)
		{
			MissionSelectCardItem missionSelectCardItem = ResourceManager.Instantiate(listAreaPrefab);
			missionSelectCardItem.transform.parent = listAreaGrid.transform;
			missionSelectCardItem.transform.localScale = Vector3.one;
			missionSelectCardItem.gameObject.SetActive(true);
			missionSelectCardItem.UpdateUI(PickCardList[i]);
		}
	}

	public void OnPackClick(MissionSelectCardItem _pack)
	{
		if (OnReceiveClickEvent != null)
		{
			OnReceiveClickEvent(_pack);
		}
	}

	/// <summary>
	/// The caller supplies the report callback here, unlike the overload below.
	/// </summary>
	public static void Show(Mission.MissionWrapper wrapper, int _rewardId, Action<int, int, int> _onRewardReceiveEvent)
	{
		if (wrapper != null)
		{
			MissionSelectCardPack missionSelectCardPack = MainSystem.ui.main.Popup.CreatePopup<MissionSelectCardPack>();
			missionSelectCardPack.onRewardReceiveEvent = _onRewardReceiveEvent;
			missionSelectCardPack.cacheCardCount = wrapper.PickCardListCount;
			// In the Receive state the group mission's code and type are sent, otherwise the
			// current mission's.
			if (wrapper.CurrentMissionState == Mission.MissionState.Receive)
			{
				missionSelectCardPack.missionCode = wrapper.groupMissionCode;
				missionSelectCardPack.missionType = wrapper.CurGroupMissionInfo.MISSION_Type;
			}
			else
			{
				missionSelectCardPack.missionCode = wrapper.MissionCode;
				missionSelectCardPack.missionType = wrapper.CurMissionInfo.MISSION_Type;
			}
			missionSelectCardPack.OnReceiveClickEvent = delegate(MissionSelectCardItem selected)
			{
				CardInfoPopup.Show(selected.currentCardID, CardInfoEnum.SELECT_CARD_KNOWN).UpdateSelectCardUI(selected.currentCardID, missionSelectCardPack.PickCardListCount, missionSelectCardPack.GetMissionRewardProc);
			};
			missionSelectCardPack.UpdateUI(wrapper.PickCardList, missionSelectCardPack.cacheCardCount);
			missionSelectCardPack.UpdateTitleUI(_rewardId, missionSelectCardPack.cacheCardCount);
			missionSelectCardPack.UpdateDescUI("CHOICE_CARD_MSG");
		}
	}

	public static void Show(Mission.MissionWrapper wrapper, int _rewardId)
	{
		if (wrapper != null)
		{
			MissionSelectCardPack missionSelectCardPack = MainSystem.ui.main.Popup.CreatePopup<MissionSelectCardPack>();
			// Defaults the report to the popup manager's reward message.
			missionSelectCardPack.onRewardReceiveEvent = MainSystem.ui.main.Popup.ShowReceiveRewardMessage;
			missionSelectCardPack.cacheCardCount = wrapper.PickCardListCount;
			if (wrapper.CurrentMissionState == Mission.MissionState.Receive)
			{
				missionSelectCardPack.missionCode = wrapper.groupMissionCode;
				missionSelectCardPack.missionType = wrapper.CurGroupMissionInfo.MISSION_Type;
			}
			else
			{
				missionSelectCardPack.missionCode = wrapper.MissionCode;
				missionSelectCardPack.missionType = wrapper.CurMissionInfo.MISSION_Type;
			}
			missionSelectCardPack.OnReceiveClickEvent = delegate(MissionSelectCardItem selected)
			{
				CardInfoPopup.Show(selected.currentCardID, CardInfoEnum.SELECT_CARD_KNOWN).UpdateSelectCardUI(selected.currentCardID, missionSelectCardPack.PickCardListCount, missionSelectCardPack.GetMissionRewardProc);
			};
			missionSelectCardPack.UpdateUI(wrapper.PickCardList, missionSelectCardPack.cacheCardCount);
			missionSelectCardPack.UpdateTitleUI(_rewardId, missionSelectCardPack.cacheCardCount);
			missionSelectCardPack.UpdateDescUI("CHOICE_CARD_MSG");
		}
	}

	/// <summary>
	/// Unity's overloaded equality makes a destroyed popup compare equal to null, so a selection
	/// arriving after the popup is gone does nothing.
	/// </summary>
	public void GetMissionRewardProc(int cardID)
	{
		if (this == null)
		{
			return;
		}
		// A failed response only closes the popup. A successful one applies resources, tickets,
		// cards, runes, rune materials and common items before reporting and closing.
		MainSystem.mission.RequestMissionReward(missionCode, missionType, cardID, delegate(WWWResponse.MissionReward res)
		{
			if (!WWWError.IsSuccess(res))
			{
				Close();
			}
			else
			{
				MainSystem.user.ApplyResource(res);
				MainSystem.user.Ticket = res.mission_point;
				MainSystem.user.AddCardList(res.RewardCardList);
				InventorySystem.Equip.AddItemList(res.RewardRuneList);
				InventorySystem.Common.AddList(res.RewardRuneMaterialList);
				InventorySystem.Common.AddList(res.RewardCommonItemList);
				if (onRewardReceiveEvent != null)
				{
					onRewardReceiveEvent(cardID, 6, cacheCardCount);
				}
				Close();
			}
		});
	}

	/// <summary>
	/// Like Show, but also stores chapterID so that GetPvEMissionRewardProc can send it.
	/// </summary>
	public static void Show_PVE(int chapterID, Mission.MissionWrapper wrapper, int _rewardId, Action<int, int, int> _onRewardReceiveEvent)
	{
		if (wrapper == null)
		{
			return;
		}
		MissionSelectCardPack missionSelectCardPack = MainSystem.ui.main.Popup.CreatePopup<MissionSelectCardPack>();
		missionSelectCardPack.onRewardReceiveEvent = _onRewardReceiveEvent;
		missionSelectCardPack.cacheCardCount = wrapper.PickCardListCount;
		if (wrapper.CurrentMissionState == Mission.MissionState.Receive)
		{
			missionSelectCardPack.missionCode = wrapper.groupMissionCode;
			missionSelectCardPack.missionType = wrapper.CurGroupMissionInfo.MISSION_Type;
		}
		else
		{
			missionSelectCardPack.missionCode = wrapper.MissionCode;
			missionSelectCardPack.missionType = wrapper.CurMissionInfo.MISSION_Type;
		}
		missionSelectCardPack.chapterID = chapterID;
		missionSelectCardPack.OnReceiveClickEvent = delegate(MissionSelectCardItem selected)
		{
			CardInfoPopup.Show(selected.currentCardID, CardInfoEnum.SELECT_CARD_KNOWN).UpdateSelectCardUI(selected.currentCardID, missionSelectCardPack.PickCardListCount, missionSelectCardPack.GetPvEMissionRewardProc);
		};
		missionSelectCardPack.UpdateUI(wrapper.PickCardList, missionSelectCardPack.cacheCardCount);
		missionSelectCardPack.UpdateTitleUI(_rewardId, missionSelectCardPack.cacheCardCount);
		missionSelectCardPack.UpdateDescUI("CHOICE_CARD_MSG");
	}

	public void GetPvEMissionRewardProc(int cardID)
	{
		if (this == null)
		{
			return;
		}
		// Applies only resources, tickets and cards from the response, then reports and closes.
		MainSystem.mission.ReqestPvEMissionReward(chapterID, missionCode, missionType, cardID, delegate(WWWResponse.MissionReward res)
		{
			if (!WWWError.IsSuccess(res))
			{
				Close();
			}
			else
			{
				MainSystem.user.ApplyResource(res);
				MainSystem.user.Ticket = res.mission_point;
				MainSystem.user.AddCardList(res.RewardCardList);
				if (onRewardReceiveEvent != null)
				{
					onRewardReceiveEvent(cardID, 6, cacheCardCount);
				}
				Close();
			}
		});
	}

	/// <summary>
	/// Sets no report callback; GetJoinMissionRewardProc shows the reward message itself.
	/// </summary>
	public static void Show_Join(Mission.MissionWrapper wrapper, int _rewardId)
	{
		if (wrapper == null)
		{
			return;
		}
		MissionSelectCardPack missionSelectCardPack = MainSystem.ui.main.Popup.CreatePopup<MissionSelectCardPack>();
		missionSelectCardPack.cacheCardCount = wrapper.PickCardListCount;
		if (wrapper.CurrentMissionState == Mission.MissionState.Receive)
		{
			missionSelectCardPack.missionCode = wrapper.groupMissionCode;
			missionSelectCardPack.missionType = wrapper.CurGroupMissionInfo.MISSION_Type;
		}
		else
		{
			missionSelectCardPack.missionCode = wrapper.MissionCode;
			missionSelectCardPack.missionType = wrapper.CurMissionInfo.MISSION_Type;
		}
		missionSelectCardPack.OnReceiveClickEvent = delegate(MissionSelectCardItem selected)
		{
			CardInfoPopup.Show(selected.currentCardID, CardInfoEnum.SELECT_CARD_KNOWN).UpdateSelectCardUI(selected.currentCardID, missionSelectCardPack.PickCardListCount, missionSelectCardPack.GetJoinMissionRewardProc);
		};
		missionSelectCardPack.UpdateUI(wrapper.PickCardList, missionSelectCardPack.cacheCardCount);
		missionSelectCardPack.UpdateTitleUI(_rewardId, missionSelectCardPack.cacheCardCount);
		missionSelectCardPack.UpdateDescUI("CHOICE_CARD_MSG");
	}

	public void GetJoinMissionRewardProc(int cardID)
	{
		if (this == null)
		{
			return;
		}
		MainSystem.mission.ReqestJoinMissionReward(missionCode, missionType, cardID, delegate(WWWResponse.MissionReward res)
		{
			if (!WWWError.IsSuccess(res))
			{
				Close();
			}
			else
			{
				MainSystem.user.ApplyResource(res);
				MainSystem.user.Ticket = res.mission_point;
				MainSystem.user.AddCardList(res.RewardCardList);
				MainSystem.ui.main.Popup.ShowReceiveRewardMessage(cardID, 6, cacheCardCount);
				Close();
			}
		});
	}
}
