/*
 * Hides the screen's button grids, button panels and other objects on Awake, then reveals them in
 * stages during Fadein and sizes each button's collider and background to its widgets. Start sets
 * the pick-winner lock from the user's highest tier and the friend tile from TeamPlay before
 * running the base start. Click handlers open feature screens through MainSystem coroutines or
 * popups. The tier and friend gates show a toast instead. Going back moves the global menu to the
 * lobby.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class More : SceneUIRoot
{
	[SerializeField]
	private GameObject pickWinnerLockToggle;

	[Header("버튼 AnchorUpdate 순서를 위해 Enable Order 커스텀")]
	public GameObject[] gridObjects;

	public GameObject[] btnPanels;

	public GameObject[] ectObjects;

	public UIWidget[] bgSprites;

	/// <summary>
	/// All three groups start inactive so that Fadein_Routine alone decides the order in which they
	/// become active.
	/// </summary>
	protected override void Awake()
	{
		base.Awake();
		foreach (GameObject gameObject in gridObjects)
		{
			NGUITools.SetActiveSelf(gameObject, false);
		}
		foreach (GameObject gameObject2 in btnPanels)
		{
			NGUITools.SetActiveSelf(gameObject2, false);
		}
		foreach (GameObject gameObject3 in ectObjects)
		{
			NGUITools.SetActiveSelf(gameObject3, false);
		}
		MainSystem.ShowBackground();
	}

    protected override IEnumerator Start()
    {
        pickWinnerLockToggle.SetActive(MainSystem.user.HighestTier < GameBridge.PickWinnerConfig.OPEN_TIER);
        ShowFriendTile();
        TeamPlay.RefreshFriendRequestCountOnEntry();
        yield return StartCoroutine(base.Start());
    }

	public override IEnumerator PrevLoadLevel(bool isClickBtn = false)
	{
		MainSystem.ui.main.Menu.MoveTo(GlobalMenuEnum.Lobby);
		yield return null;
	}

	public override void Fadein()
	{
		StartCoroutine(Fadein_Routine());
		MainSystem.ui.main.Model.MoveToFrame(PresetEnum.FADEOUT);
	}

	/// <summary>
	/// A frame yield separates each stage: grids first, then button panels at alpha 0, then the
	/// other objects together with the base fade-in. Panels stay invisible until the last frame,
	/// when their widget bounds are measured and applied.
	/// </summary>
	private IEnumerator Fadein_Routine()
	{
		GameObject[] array = gridObjects;
		foreach (GameObject go in array)
		{
			NGUITools.SetActiveSelf(go, true);
		}
		yield return null;
		List<UIPanel> _panelList = new List<UIPanel>();
		GameObject[] array2 = btnPanels;
		foreach (GameObject go2 in array2)
		{
			NGUITools.SetActiveSelf(go2, true);
			UIPanel item = go2.GetComponent<UIPanel>();
			_panelList.Add(item);
			item.alpha = 0f;
		}
		yield return null;
		array2 = ectObjects;
		foreach (GameObject go3 in array2)
		{
			NGUITools.SetActiveSelf(go3, true);
		}
		base.Fadein();
		yield return null;
		// _panelList and bgSprites are indexed in step with btnPanels, so bgSprites needs an entry
		// for every panel whose parent has a BoxCollider2D. The collider and background both take
		// the bounds' size and center, with sizes rounded to whole units.
		for (int i = 0; i < btnPanels.Length; i++)
		{
			UIPanel uIPanel = _panelList[i];
			Transform parent = uIPanel.transform.parent;
			uIPanel.alpha = 1f;
			Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(parent.transform);
			BoxCollider2D component = parent.GetComponent<BoxCollider2D>();
			if (null != component)
			{
				component.size = bounds.size;
				component.offset = bounds.center;
				bgSprites[i].transform.localPosition = bounds.center;
				bgSprites[i].width = System.Convert.ToInt32(bounds.size.x);
				bgSprites[i].height = System.Convert.ToInt32(bounds.size.y);
			}
		}
	}

	public void OnClickCharacters()
	{
		MainSystem.RunSystemCoroutine(CardBookUI.CardBook.OpenAsync());
	}

	public void OnClickCollection()
	{
		MainSystem.RunSystemCoroutine(CollectionUI.Collection.OpenAsync());
	}

	public void OnClickPick()
	{
		// Uses the same tier test as the lock toggle set in Start, and the toast names the
		// required tier.
		if (MainSystem.user.HighestTier < GameBridge.PickWinnerConfig.OPEN_TIER)
		{
			MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("PICK_WINNER_ERROR_1"), GameBridge.PickWinnerConfig.OPEN_TIER));
		}
		else
		{
			MainSystem.RunSystemCoroutine(MainSystem.FadeLevel(SceneEnum.Betting));
		}
	}

	public void OnClickSetting()
	{
		PopupManager.OpenPopupWithCheckBattleStatus(delegate
		{
			MainSystem.ui.main.Popup.CreatePopup<OptionPopup>().UpdateUI();
		});
	}

    public void OnClickBattleLog()
    { 
		PopupManager.OpenPopupWithCheckBattleStatus(delegate
		{
			MainSystem.ui.main.Popup.CreatePopup<BattleLogUI.BattleLogPopup>().UpdateUI();
		});
	}

	private void ShowFriendTile()
	{
		// Looks the tile up by hierarchy path and changes nothing if it is absent. The lock
		// overlay shows while friends are off, and the tooltip is always hidden.
		Transform transform = base.transform.Find("Panel/Right (Anchor)/Fade/Friend/Friend (Panel)");
		if (!(transform == null))
		{
			Transform transform2 = transform.Find("Lock (Root)");
			if (transform2 != null)
			{
				transform2.gameObject.SetActive(!TeamPlay.FriendsOn);
			}
			Transform transform3 = transform.Find("Friend_Icon_Title/Icon (Sprite)/Friend_Tooltip");
			if (transform3 != null)
			{
				transform3.gameObject.SetActive(false);
			}
		}
	}

	public void OnClickFriend()
	{
		if (TeamPlay.FriendsOn)
		{
			MainSystem.RunSystemCoroutine(FriendsUI.Friends.OpenAsync());
		}
		else
		{
			MainSystem.ui.main.Popup.CreateToast(StringTable.Get("FRIEND_LOCK_MSG"));
		}
	}

	public override IEnumerator LoadingProcess(string parameter)
	{
		MainSystem.ui.main.Menu.UpdateMenuUI(GlobalMenuEnum.More);
		yield return base.LoadingProcess(parameter);
	}
}
