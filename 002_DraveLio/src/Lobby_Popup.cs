/*
 * Runs the lobby popups one at a time after a refresh response. Each step waits until the popup
 * stack is empty, so the tier, reward, notice, attendance, guide, unlock, shop and clan popups
 * appear in a fixed order, and the idle listener is notified at the end. ShowLobbyPopup restarts
 * the chain. AbortShowingLobbyPopup, also called when a battle starts, the scene fades out or the
 * object is disabled, stops the coroutine and disposes its iterator.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


//****************************************************************************************
//******************************        ASYNC             ********************************
//****************************************************************************************
public partial class Lobby
{
	/// <summary>
	/// Kept alongside the coroutine handle so aborting can dispose the iterator itself.
	/// </summary>
	IEnumerator showLobbyPopupIterator;

	/// <summary>
	/// Stopping the coroutine alone leaves the iterator suspended; disposing it runs its pending
	/// finally blocks, so a DisableCameraEventScope held while waiting on the battle-reward effect
	/// is released.
	/// </summary>
	public void AbortShowingLobbyPopup()
	{
		if (showLobbyPopupCoroutine != null)
		{
			StopCoroutine(showLobbyPopupCoroutine);
		}

		var disposableIterator = showLobbyPopupIterator as System.IDisposable;
		if (disposableIterator != null)
		{
			disposableIterator.Dispose();
		}
	}

	/// <summary>
	/// Any running chain is aborted first, and the menu guide news alert is cleared before the new
	/// chain starts.
	/// </summary>
	public void ShowLobbyPopup(WWWResponse.RefreshInfo _response, IOnIdleStartListener _onIdleStartListener)
	{
		AbortShowingLobbyPopup();
		MainSystem.alarm.ClearMenuGuideNews();
		showLobbyPopupIterator = ShowLobbyPopupAsync(_response, _onIdleStartListener);
		showLobbyPopupCoroutine = StartCoroutine(showLobbyPopupIterator);
	}

	/// <summary>
	/// Nothing starts until the popup stack is empty and the user is past tier 0.
	/// </summary>
	IEnumerator ShowLobbyPopupAsync(WWWResponse.RefreshInfo _response, IOnIdleStartListener _onIdleStartListener)
	{
		while (MainSystem.ui.main.Popup.IsEmpty == false || MainSystem.user.MenuGuide.IsTier0())
		{
			yield return null;
		}

		#region 승급 연출
		// A tier move shows the tier popup and waits for it to close; otherwise the chain waits
		// for the loading screen to disappear.
		if (MainSystem.user.Delayed.TierMove != DelayedData.TIER_MOVE.NONE)
		{
			LadderRankingUI.TierPopup.Show(MainSystem.user.CurrentTier, false);
			while (MainSystem.ui.main.Popup.IsEmpty == false)
			{
				yield return null;
			}
		}
		else
		{
			while (Loading.IsVisibleCachedGameObject)
			{
				yield return null;
			}
		}

		// Waits for the tier direction, which starts the battle-reward effect, and then for that
		// effect with camera events locked.
		if (tierPopupCloseDirectionRoutine != null)
		{
			yield return tierPopupCloseDirectionRoutine;
			while (MainSystem.ui.main.Popup.IsEmpty == false)
			{
				yield return null;
			}
		}

		using (var disableCameraEventScope = DisableCameraEventScope.Lock())
		{
			if (showBattleRewardEffectCoroutine != null)
			{
				yield return showBattleRewardEffectCoroutine;
			}

		}

		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}
		#endregion

		var noticeList = MainSystem.user.NoticeList;

		#region GameServer popup
		// The notice popup opens when any auto notice is still unchecked and the notice content is
		// on.
		var isPopupExists = false;
		for (var i = 0; i < noticeList.Count; ++i)
		{
			var noticeData = noticeList.GetAt(i);

			if (noticeData.IsAuto == false || MainSystem.alarm.Notice.IsChecked(noticeData.NoticeId) == true)
			{
				continue;
			}

			isPopupExists = true;
			break;
		}

		if (isPopupExists == true && MainSystem.contents.GetContentsState(MANAGED_CONTENTS.NOTICE) == true)
		{
			NoticeUI.NoticePopup.Show(true);
		}
		#endregion

		#region 래더 보상
		// The ladder ranking result shows only when the refresh response flags a ranking reward.
		if (_response.is_ladder_ranking_reward == true)
		{
			LadderRankingUI.ResultPopup.Show();

			while (MainSystem.ui.main.Popup.IsEmpty == false)
			{
				yield return null;
			}
		}
		#endregion

		
		#region 출석 보상
		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		if (MainSystem.user.GameEvent.SevenDaysAttendance.IsRewardAvailable)
		{
			yield return StartCoroutine(AttendanceUI.CommonAttendancePopup.ShowAsync(MainSystem.user.GameEvent.SevenDaysAttendance.AttendanceType));
		}

		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		if (MainSystem.user.GameEvent.CommonAttendance.IsRewardAvailable)
		{
			yield return StartCoroutine(AttendanceUI.CommonAttendancePopup.ShowAsync(MainSystem.user.GameEvent.CommonAttendance.AttendanceType));
		}
		#endregion

		#region 와일드 카드 보상(튜토리얼)
		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		var keepWildCard = MainSystem.user.GetKeepWildCard();
		if (keepWildCard != null)
		{
			yield return StartCoroutine(WildCardPopup.ShowAsync(keepWildCard.GetCardId()));
		}
		#endregion

		#region UDPATE_2.81

		#region 가이드 퀘스트
		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		var menuGuideGroup2Enum = MainSystem.user.MenuGuide.GetGroup2();
		if (menuGuideGroup2Enum != null)
		{
			MainSystem.user.MenuGuide.SetCheck(MenuGuideUI.CheckEnum.SAVEPOINT);
			MainSystem.ui.main.Popup.CreatePopup<MenuGuideUI.MenuGuidePopup>().UpdateUI(menuGuideGroup2Enum);
		}
		#endregion

		#region 메뉴 언락 팝업 뜨는 기능
		// 던전
		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		// The feature unlock announcements run one after another, each anchored at a widget or
		// menu position.
		yield return StartCoroutine(MainSystem.mission.CompleteFeatureUnlockAsync(120101, "UNLOCK_MSG_DUNGEON", widgetUnrankBattle.position));

		// 아케이드
		yield return StartCoroutine(MainSystem.mission.CompleteFeatureUnlockAsync(120102, "UNLOCK_MSG_ARCADE", widgetUnrankBattle.position));

		// 승자예측 언락
		yield return StartCoroutine(MainSystem.mission.CompleteFeatureUnlockAsync(120103, "UNLOCK_MSG_PICK_WINNER", MainSystem.ui.main.Menu.GetMenuWorldPosition(GlobalMenuEnum.More)));
		#endregion

		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		if (MainSystem.user.MenuGuide.IsNicknameChangeOccurred())
		{
			yield return StartCoroutine(ShowNickNameGuidePopupAsync());
		}

		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		var deckId = MainSystem.user.MenuGuide.GetUnlockableDeckId();
		if (deckId > 0)
		{
			yield return StartCoroutine(ShowSlotUnlockGuidePopupAsync(deckId));
		}

		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		// The clan induction popup runs only when clan induction is 0 and the menu exists.
		if (MainSystem.user.GetClanInduction() == 0)
		{
			var menu = MainSystem.ui.main.Menu;
			if (menu != null)
			{
				yield return StartCoroutine(menu.ClanInducePopup());
			}
		}
		#endregion

		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		#region 스팟 게시
		var isShowSpotPackage = false;
		var spotPackage = MainSystem.shop.GetProductDataOfTierUpSpot();
		if (spotPackage != null)
		{
			MainSystem.ui.main.Popup.CreatePopup<ShopUI.NewSpotAvailablePopup>().UpdateUI(spotPackage);
			isShowSpotPackage = true;
		}
		#endregion

		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		#region 스타팩
		// The starter package is offered only when no spot package popup was shown and its buy
		// count is still below its stock.
		if (isShowSpotPackage == false)
		{
			var starterPackage = MainSystem.user.GetStarterPackageData();
			if (starterPackage != null && starterPackage.BuyCount < starterPackage.Stock)
			{
				yield return StartCoroutine(ShowStarterPackagePopupAsync(starterPackage));
			}
		}
		#endregion

		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		#region 소속부대 가입 유도
		if (MainSystem.config.IsShowClanJoinPromotion())
		{
			MainSystem.ui.main.Popup.CreatePopup<ClanUI.ClanJoinAdvicePopup>().UpdateUI();
		}
		#endregion

		while (MainSystem.ui.main.Popup.IsEmpty == false)
		{
			yield return null;
		}

		ShowMissionChangedAlarm();

		#region Alert 새로고침
		MainSystem.alarm.CheckMenuGuideNews();
		#endregion
		// idle 상태를 보냄 (튜토리얼 진행 제외)
		if (_onIdleStartListener as MonoBehaviour != null)
		{
			// Called only when the listener is a MonoBehaviour that is not destroyed: the as cast
			// gives null for other types, and Unity's comparison treats destroyed objects as null.
			_onIdleStartListener.OnIdleStart();
		}
	}
}
