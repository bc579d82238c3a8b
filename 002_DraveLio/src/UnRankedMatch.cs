/*
 * Drives the screen that lists the non-ranked game modes. Awake locks camera events and the back
 * button and hides the grid, button-panel and other object groups. Start shows the lock toggles by
 * the user's highest tier, runs the base start, then loads rune dungeon data, and every path
 * through that load releases the locks again. Fadein re-enables the groups a frame apart and then
 * fits each button's collider and background to its content. The click handlers check the tier
 * gates and switch scenes through MainSystem.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UnRankedMatch : SceneUIRoot
{
	/// <summary>
	/// True while a dungeon info request is pending or after one has failed. While it is set,
	/// UpdateRuneDungeonInfo only releases the locks, and OnClickDayDungeon clears it to force a
	/// new request.
	/// </summary>
	private bool updateRuneDungeon;

	[SerializeField]
	private GameObject arcadeLockToggle;

	[SerializeField]
	private GameObject runDungeonLockToggle;

	[Header("버튼 AnchorUpdate 순서를 위해 Enable Order 커스텀")]
	public GameObject[] gridObjects;

	public GameObject[] btnPanels;

	public GameObject[] ectObjects;

	public UIWidget[] bgSprites;

	[Header("Rune Dungeon")]
	public UISprite runDungeonEraImg;

	protected override void Awake()
	{
		// Runs before base.Awake, so the locks are held until FinUpdateRuneDungeonInfo releases
		// them.
		PrevUpdateRuneDungeonInfo();
		base.Awake();
		for (int i = 0; i < gridObjects.Length; i++)
		{
			NGUITools.SetActiveSelf(gridObjects[i], false);
		}
		for (int j = 0; j < btnPanels.Length; j++)
		{
			NGUITools.SetActiveSelf(btnPanels[j], false);
		}
		for (int k = 0; k < ectObjects.Length; k++)
		{
			NGUITools.SetActiveSelf(ectObjects[k], false);
		}
	}

	protected override IEnumerator Start()
	{
		// A toggle is shown while the highest tier is below the opening tier, which is the same
		// test the click handlers use.
		runDungeonLockToggle.SetActive(MainSystem.user.HighestTier < (int)GameBridge.Setting.DUNGEON_CONTENTS_OPEN_TIER);
		arcadeLockToggle.SetActive(MainSystem.user.HighestTier < (int)GameBridge.Setting.ARCADE_OPEN_TIER);
		MainSystem.ShowBackground();
		yield return StartCoroutine(base.Start());
		UpdateRuneDungeonInfo();
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
	}

	public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
	{
		DisableCameraEventScope.Clear();
		BackButtonScope.Use = false;
		yield return MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.Lobby));
	}

	public override void Fadein()
	{
		StartCoroutine(Fadein_Routine());
		MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
	}

	private IEnumerator Fadein_Routine()
	{
		// Grids come first, then button panels, then the other objects, with a yielded frame
		// between the groups.
		for (int i = 0; i < gridObjects.Length; i++)
		{
			NGUITools.SetActiveSelf(gridObjects[i], true);
		}
		yield return null;
		List<UIPanel> panelList = new List<UIPanel>();
		for (int i = 0; i < btnPanels.Length; i++)
		{
			NGUITools.SetActiveSelf(btnPanels[i], true);
			UIPanel panel = btnPanels[i].GetComponent<UIPanel>();
			panelList.Add(panel);
			// Panels stay transparent until their bounds have been measured below. Each btnPanels
			// entry is expected to carry a UIPanel.
			panel.alpha = 0f;
		}
		yield return null;
		for (int i = 0; i < ectObjects.Length; i++)
		{
			NGUITools.SetActiveSelf(ectObjects[i], true);
		}
		base.Fadein();
		yield return null;
		// panelList and bgSprites are indexed by button position, so bgSprites needs an entry for
		// each button whose parent has a collider.
		for (int i = 0; i < btnPanels.Length; i++)
		{
			UIPanel panel = panelList[i];
			Transform parent = panel.transform.parent;
			panel.alpha = 1f;
			// The bounds are taken relative to the parent, so the collider offset and the
			// background position share the parent's local space.
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(parent.transform);
			BoxCollider2D boxCollider = parent.GetComponent<BoxCollider2D>();
			if (boxCollider != null)
			{
				boxCollider.size = bounds.size;
				boxCollider.offset = bounds.center;
				bgSprites[i].transform.localPosition = bounds.center;
				// Convert.ToInt32 rounds to nearest with ties to even, so a width of 120.5 gives
				// 120 and 121.5 gives 122.
				bgSprites[i].width = Convert.ToInt32(bounds.size.x);
				bgSprites[i].height = Convert.ToInt32(bounds.size.y);
			}
		}
	}

	private void UpdateRuneDungeonInfo()
	{
		if (updateRuneDungeon)
		{
			FinUpdateRuneDungeonInfo();
			return;
		}
		// The cached data is current, so the era image is set without a server call.
		if (!MainSystem.user.runeDungeon.IsDirtyRuneDungeonInfo())
		{
			RuneDungeon.DungeonInfo dungeonInfo = MainSystem.user.runeDungeon.dungeonInfo;
			if (dungeonInfo != null)
			{
				RuneDungeonData.Schedule runeDungeonSchedule = GameBridge.GetRuneDungeonSchedule(dungeonInfo.dungeon_group_id);
				if (runeDungeonSchedule != null)
				{
					runDungeonEraImg.spriteName = StringTable.GetEraSprite2(runeDungeonSchedule.DUNGEON_ERA.Value);
					TweenAlpha.Begin(runDungeonEraImg.gameObject, 0.5f, 1f);
				}
			}
			FinUpdateRuneDungeonInfo();
			return;
		}
		updateRuneDungeon = true;
		// Both the success and failure paths end in FinUpdateRuneDungeonInfo. On failure the flag
		// stays set, and the callback returns whether the response succeeded.
		WWWHelper.GetDungeonInfo(delegate(WWWResponse.GetDungeonInfo _response)
		{
			if (WWWError.IsSuccess(_response))
			{
				MainSystem.user.runeDungeon.SetData(_response.play_info, _response.dungeon_deck_info, _response.dungeon_info, _response.schedule_info);
				updateRuneDungeon = false;
				RuneDungeon.DungeonInfo dungeonInfo2 = MainSystem.user.runeDungeon.dungeonInfo;
				if (dungeonInfo2 != null)
				{
					RuneDungeonData.Schedule runeDungeonSchedule2 = GameBridge.GetRuneDungeonSchedule(dungeonInfo2.dungeon_group_id);
					if (runeDungeonSchedule2 != null)
					{
						runDungeonEraImg.spriteName = StringTable.GetEraSprite2(runeDungeonSchedule2.DUNGEON_ERA.Value);
						TweenAlpha.Begin(runDungeonEraImg.gameObject, 0.5f, 1f);
					}
				}
			}
			FinUpdateRuneDungeonInfo();
			return WWWError.IsSuccess(_response);
		});
	}

	private void PrevUpdateRuneDungeonInfo()
	{
		DisableCameraEventScope.Lock();
		BackButtonScope.Use = false;
	}

	private void FinUpdateRuneDungeonInfo()
	{
		BackButtonScope.Use = true;
		DisableCameraEventScope.Clear();
	}

	private bool CheckDayDungeonActive()
	{
		if (MainSystem.user.HighestTier < (int)GameBridge.Setting.DUNGEON_CONTENTS_OPEN_TIER)
		{
			MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("DUNGEON_NOTICE_LIMIT_TIER_NEW"), GameBridge.Setting.DUNGEON_CONTENTS_OPEN_TIER));
			return false;
		}
		return true;
	}

	public void OnClickDayDungeon()
	{
		if (CheckDayDungeonActive())
		{
			// The dungeon lobby opens only with current data. Otherwise a notice is shown and the
			// flag is cleared, so UpdateRuneDungeonInfo sends a new request.
			if (!MainSystem.user.runeDungeon.IsDirtyRuneDungeonInfo())
			{
				MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.RuneDungeonLobby), delegate
				{
				});
				return;
			}
			MainSystem.ui.main.Popup.CreateToast(StringTable.Get("DUNGEON_NOTICE_CHANGE"));
			updateRuneDungeon = false;
			UpdateRuneDungeonInfo();
		}
	}

	public void OnClickDayDungeonSchedule()
	{
		if (CheckDayDungeonActive())
		{
			MainSystem.ui.main.Popup.CreatePopup<RuneDungeonSchedulePopup>();
		}
	}

	public void OnClickArcadeMode()
	{
		if (MainSystem.user.HighestTier < (int)GameBridge.Setting.ARCADE_OPEN_TIER)
		{
			MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("LOCK_MSG_ARCADE"), GameBridge.Setting.ARCADE_OPEN_TIER));
		}
		else
		{
			// InitData on the arcade lobby UI is passed as the ChangeLevel callback.
			MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.ArcadeModeLobby, null, delegate
			{
				MainSystem.ui.Get<ArcadeModeLobby>().InitData();
			}));
		}
	}

	public void OnClickTacticalChallenge()
	{
		MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.TrainingPvEChapterList));
	}

	public void OnClickFieldTraining()
	{
		MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.TrainingDeckEdit));
	}
}
