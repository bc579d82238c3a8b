/*
 * Shows replay lists in three views: the player's own battles, a top-rated list per tier, and rows
 * built from local replay files picked through SWFA.Port.ReplayFilePicker. View and tier changes,
 * and file changes while Open File is shown, go through UpdateViewUI, which restarts
 * UpdateListAsync. That coroutine loads or reuses the view's list, sorts it, and feeds its count
 * to a ScrollController whose CreateItem and UpdateItem callbacks build and fill SummaryItem rows.
 * A detail click attaches one of two pooled DetailItem objects under a row. Play either runs a
 * local file or downloads the replay and switches to the Match scene, and server lists are cached
 * in myList and topList.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

namespace BattleLogUI {
public class BattleLogPopup : BasePopup {
	// Tab
	[SerializeField] private UIToggle[]		tabToggle = default;
	[SerializeField] private UIGrid			tabGrid = default;
	// List
	[SerializeField] private SummaryItem	listSummaryPrefab = default;
	[SerializeField] private DetailItem		listDetailPrefab = default;
	/// <summary>
	/// listScroll, listPanel, listParent, viewRoots and tabToggle are indexed by the integer value
	/// of ViewEnum, so their order must follow the enum.
	/// </summary>
	[SerializeField] private UIScrollView[]	listScroll = default;
	[SerializeField] private UIPanel[]		listPanel = default;
	[SerializeField] private Transform[]	listParent = default;
	[SerializeField] private GameObject		listEmptyToggle = default;
	[SerializeField] private UILabel		listEmptyLabel = default;

	[SerializeField] private UILabel		topTierLabel = default;
	[SerializeField] private UILabel		topTimeLabel = default;
	[SerializeField] private GameObject[]	topArrowToggle = default;

	// View
	[SerializeField] private GameObject[]	viewRoots = default;
	[SerializeField] private Collider2D		openFilesHitArea = default;

	private Coroutine							listCoroutine = null;
	private ViewEnum							view = default;
	private int									topTier = default;
	private WWWResponse.BattleLog[]				myList = default;
	private ReplayViewsManager					rvm;
	private WWWResponse.BattleLog[]				openedFiles = new WWWResponse.BattleLog[0];
	/// <summary>
	/// Index in the current list of the row whose detail is open, or -1 for none; every list reload
	/// resets it.
	/// </summary>
	private int									select = -1;
	private ScrollController<SummaryItem>		listScrollCtrl = new ScrollController<SummaryItem>();
	private Dictionary<int, WWWResponse.BattleLog[]> topList = new Dictionary<int, WWWResponse.BattleLog[]>();
	/// <summary>
	/// Holds the two DetailItem objects made in UpdateUI; the head is the one shown under the
	/// selected row, and OnDetailClick rotates it to the back when that detail closes.
	/// </summary>
	private Queue<DetailItem>					detailQueue = new Queue<DetailItem>();
	private Coroutine							updateTimeCoroutine = null;
	private Coroutine							repositionCoroutine = null;

	private void Awake() {
		listEmptyToggle.SetActive(false);
	}

	private void OnEnable() {
		SWFA.Port.ReplayFilePicker.Changed += OnOpenedFilesChanged;
	}

	private void OnDisable() {
		SWFA.Port.ReplayFilePicker.Changed -= OnOpenedFilesChanged;
	}

	/// <summary>
	/// Attached only while the popup is enabled; it blocks the choose-files area while the picker
	/// is busy, and reloads only in the Open File view, the only view that reads the picker.
	/// </summary>
	private void OnOpenedFilesChanged() {
		if (openFilesHitArea != null) {
			openFilesHitArea.enabled = !SWFA.Port.ReplayFilePicker.Busy;
		}
		if (view == ViewEnum.OPEN_FILE) {
			UpdateViewUI();
		}
	}

	/// <summary>
	/// Open File 버튼 - 파일 선택 없이 Open File 탭을 보여줌
	/// </summary>
	[UnityEngine.Scripting.PreserveAttribute]
	public void OnOpenFileClick() {
		view = ViewEnum.OPEN_FILE;
		UpdateViewUI();
	}

	/// <summary>
	/// 파일 선택 영역 - 파일 선택기를 열어서 .zrpl 파일을 선택
	/// </summary>
	[UnityEngine.Scripting.PreserveAttribute]
	public void OnChooseFilesClick() {
		SWFA.Port.ReplayFilePicker.Open();
	}

	/// <summary>
	/// 파일 선택기에서 선택한 파일 목록을 BattleLog 행으로 변환
	/// </summary>
	private WWWResponse.BattleLog[] OpenedFileRows() {
		// Each picked preview becomes one BattleLog row; replay_id carries the replay hash that
		// OnPlayClick passes to ZrplPlayback.Play, and names are stored percent-encoded.
		var result = new List<WWWResponse.BattleLog>();
		foreach (var preview in SWFA.Port.ReplayFilePicker.Files.Items) {
			var players = new List<WWWResponse.BattleLog.Player>();
			foreach (var player in preview.Players) {
				players.Add(new WWWResponse.BattleLog.Player {
					usn = player.Id,
					nick = Uri.EscapeDataString(player.Name),
					clan_name = "",
					cardDeck = player.Deck,
					tierCode = player.Tier,
					faction = player.Team,
				});
			}
			result.Add(new WWWResponse.BattleLog {
				replay_id = preview.ReplayHash,
				play_utc_time = preview.MatchUtc,
				mode = preview.Mode,
				map_id = preview.MapId,
				win_faction = preview.Winner,
				battle_detail = players.ToArray(),
			});
		}
		return result.ToArray();
	}

	public override IEnumerator OpenPopupAsync(string parameter) {
		// UpdateUI already starts a load for the MY view; setting view from the parameter and
		// calling UpdateViewUI again stops that load and starts one for the requested view.
		UpdateUI();
		ViewEnum v = ViewEnum.MY;
		if (parameter != null && parameter != String.Empty) {
			v = ViewEnum.GetEnum(parameter);
		}
		view = v;
		UpdateViewUI();
		return base.OpenPopupAsync(parameter);
	}

	public void UpdateUI(string _shortcutId = null, int _shortcutTier = -1) {
		rvm = ReplayViewsManager.Load();

		tabGrid.Reposition();

		// Each list panel is drawn one depth above the nearest parent UIPanel so the lists render
		// over the popup's own panel.
		for (int i = 0; i < listPanel.Length; ++i) {
			listPanel[i].depth = NGUITools.FindInParents<UIPanel>(transform).depth + 1;
		}

		for (int i = 0; i < 2; ++i) {
			DetailItem detail = ResourceManager.Instantiate<DetailItem>(listDetailPrefab);
			detail.transform.parent = transform;
			detail.transform.localScale = Vector3.one;
			detail.gameObject.SetActive(false);
			detailQueue.Enqueue(detail);
		}

		listScrollCtrl.UpdateItem += UpdateItem;
		listScrollCtrl.CreateItem += CreateItem;

		// ViewState
		view = ViewEnum.MY;
		// Integer division by 100, floored at TV_TIER_MIN; e.g. a high tier of 1250 gives 12
		// before the clamp below.
		topTier = Mathf.Max(MainSystem.user.CurrentHighTier / 100, (int)GameBridge.Setting.TV_TIER_MIN);
		// A shortcut id only takes effect when replays are enabled; otherwise the top-rated tab is
		// switched off and its parent hidden.
		if (MainSystem.server.feature.replay_yn) {
			if (!string.IsNullOrEmpty(_shortcutId)) {
				view = ViewEnum.TOP_RATED;
				topTier = _shortcutTier;
			}
		} else {
			tabToggle[(int)ViewEnum.TOP_RATED].value = false;
			tabToggle[(int)ViewEnum.TOP_RATED].Start();
			tabToggle[(int)ViewEnum.TOP_RATED].transform.parent.gameObject.SetActive(false);
		}
		topTier = Mathf.Clamp(topTier, (int)GameBridge.Setting.TV_TIER_MIN, GameBridge.GetMaxTierId());

		UpdateViewUI(_shortcutId);
	}

	private void UpdateViewUI(string _shortcutId = null) {
		// Only one list load runs at a time; a server response for a stopped load still fills
		// myList or topList but no longer builds rows.
		if (listCoroutine != null) {
			StopCoroutine(listCoroutine);
		}
		listCoroutine = StartCoroutine(UpdateListAsync(_shortcutId));
	}

	private SummaryItem CreateItem() {
		SummaryItem item = ResourceManager.Instantiate<SummaryItem>(listSummaryPrefab);

		item.OnShareClickEvent		+= OnShareClick;
		item.OnPlayClickEvent		+= OnPlayClick;
		item.OnDetailClickEvent		+= OnDetailClick;

		return item;
	}

	/// <summary>
	/// Indexes outside the current view's list leave the row untouched, and the selected row gets
	/// the head DetailItem reattached, so the open detail follows it as rows are recycled.
	/// </summary>
	private void UpdateItem(int _index, SummaryItem _item) {
		WWWResponse.BattleLog[] list = null;
		if (view == ViewEnum.TOP_RATED) {
			topList.TryGetValue(topTier, out list);
		} else if (view == ViewEnum.MY) {
			list = myList;
		} else if (view == ViewEnum.OPEN_FILE) {
			list = openedFiles;
		}
		if (list != null && _index >= 0 && _index < list.Length) {
			_item.UpdateUI(view, list[_index], rvm);

			if (_index == select) {
				_item.ShowDetail(detailQueue.Peek());
			}
		}
	}

	/// <summary>
	/// Returns, in epoch seconds, the first multiple of TV_RESET_TIME minutes after today's
	/// midnight that is not before the server time; with 360 and 14:30 the candidates are 6:00,
	/// 12:00 and 18:00, so 18:00 is returned. If no candidate up to 1440 minutes qualifies, 0 is
	/// returned.
	/// </summary>
	private long GetNextResetTime() {
		int resetTime = (int)GameBridge.Setting.TV_RESET_TIME;
		DateTime origin = new DateTime(1970, 1, 1);
		DateTime now = origin.AddSeconds(TimerManager.currServerTime);
		DateTime date = now.Date;

		for (int i = resetTime; i <= 1440; i += resetTime) {
			DateTime time = date.AddMinutes(i);
			if (time >= now) {
				return Convert.ToInt64((time - origin).TotalSeconds);
			}
		}
		return 0;
	}

	private void OnDetailClick(SummaryItem _summary) {
		// Open File: 상세 정보 없이 Play만 제공 (PC뷰).
		if (view == ViewEnum.OPEN_FILE) {
			return;
		}
		int newSelect = listScrollCtrl.FindIndex(_summary);
		if (newSelect < 0) {
			return;
		}

		// hide old detail
		SummaryItem oldSummary = null;
		float delay = 0f;
		// An open detail is hidden and the queue rotated, so a newly opened detail uses the other
		// pooled DetailItem, not the one just hidden.
		if (select >= 0) {
			oldSummary = listScrollCtrl.FindItem(select);
			if (oldSummary != null) {
				oldSummary.HideDetail();
			}

			// move first detail to bottom
			detailQueue.Enqueue(detailQueue.Dequeue());
		}

		// show new detail
		if (select == newSelect) {
			select = -1;
		} else {
			// select changed
			select = newSelect;
			// oldSummary now names the row to keep in view: the newly selected row here, or the
			// closed row when the same row was clicked twice.
			oldSummary = listScrollCtrl.FindItem(select);
			_summary.ShowDetail(detailQueue.Peek(), delay);
		}

		// reposition
		listScroll[(int)view].InvalidateBounds();
		listScroll[(int)view].RestrictWithinBounds(true);
		if (repositionCoroutine != null) {
			StopCoroutine(repositionCoroutine);
		}
		repositionCoroutine = StartCoroutine(RepositionAsync(oldSummary));
	}

	/// <summary>
	/// Only server replays are shared; MY uses a normal play type with tier 0, TOP_RATED uses
	/// TvArena with the current tier.
	/// </summary>
	private void OnShareClick(int _factionId, WWWResponse.BattleLog _data) {
		if (view == ViewEnum.OPEN_FILE) {
			return;
		}
		SharePopup popup = MainSystem.ui.main.Popup.CreatePopup<SharePopup>();
		if (view == ViewEnum.MY) {
			popup.UpdateUI(Replay.PlayType.Normal, 0, _factionId, _data);
		} else if (view == ViewEnum.TOP_RATED) {
			popup.UpdateUI(Replay.PlayType.TvArena, topTier, _factionId, _data);
		}
	}

	private void OnPlayClick(int _factionId, WWWResponse.BattleLog _data, bool _isAr) {
		// Open File: 서버 다운로드 대신 로컬 .zrpl에서 시청.
		if (view == ViewEnum.OPEN_FILE) {
			SWFA.Port.ZrplPlayback.Play(_data.replay_id, _factionId);
			return;
		}

		// view is read when the download finishes, so play type, tier and focused player come from
		// the view shown at that moment.
		WWWHelper.DownloadReplay(_data.ReplayUrl, _data.ReplayKey, _data.ReplayIV, (WWWHelper.DownloadReplayResultEnum _code) => {
			// In AR mode a failed download destroys the AR viewer before the error toast below; a
			// success with an AR controller error destroys it too, toasts if the camera is
			// unauthorized, and returns without playing.
			if (_isAr) {
				if (_code == WWWHelper.DownloadReplayResultEnum.Success) {
					AR.IARController arController = AR.ARController.GetInstance();
					if (arController.IsErrorOccured()) {
						if (arController.IsCameraUnauthorized()) {
							MainSystem.ui.main.Popup.CreateToast("카메라 접근 권한이 없습니다. 설정에서 카메라 접근 권한을 허용해주세요.");
						}
						AR.BattleViewer.DestroyInstance();
						return;
					}
				} else {
					AR.BattleViewer.DestroyInstance();
				}
			}

			switch (_code) {
			case WWWHelper.DownloadReplayResultEnum.Success:
				Replay.PlayType type = Replay.PlayType.Normal;
				int tier = 0;
				if (view == ViewEnum.MY) {
					MainSystem.FocusUsn = MainSystem.user.Usn;
					type = Replay.PlayType.Normal;
					tier = 0;
					NMLogSender.ReplayPlay(_data.replay_id, _data.mode, (TeamType)_factionId, _data.DarkScore, _data.LightScore, _isAr);
				} else if (view == ViewEnum.TOP_RATED) {
					MainSystem.FocusUsn = _data.GetFirstUsnOfTeam(_data.GetFactionIdOfDate());
					type = Replay.PlayType.TvArena;
					tier = topTier;
					NMLogSender.BestgamePlay(_data.replay_id, _data.mode, topTier, _isAr);
				}
				Replay.PrepareReplay(_data.replay_id, type, tier, _data.play_utc_time, _data.mode, _isAr);
				MainSystem.ui.main.UnloadMenu();

				MainSystem.ui.main.Model.Hide();
				MainSystem.ui.main.Popup.ClearPopup();
				Replay.IsEnableMatchUI = true;
				MainSystem.RunSystemCoroutine(MainSystem.ChangeLevel(SceneEnum.Match), null);
				break;
			case WWWHelper.DownloadReplayResultEnum.Invalid_Uri:
			case WWWHelper.DownloadReplayResultEnum.Invalid_Data:
				MainSystem.ui.main.Popup.CreateToast("BATTLELOG_MSG_ERROR_4");
				break;
			default:
				MainSystem.ui.main.Popup.CreateToast("BATTLELOG_MSG_ERROR_1");
				break;
			}
		});
	}

	public void OnTopRatedClick() {
		view = ViewEnum.TOP_RATED;
		UpdateViewUI();
	}

	public void OnPrevClick() {
		// Tier steps stop at TV_TIER_MIN and GetMaxTierId, the same limits that hide the arrows in
		// UpdateListAsync.
		if (topTier > (int)GameBridge.Setting.TV_TIER_MIN) {
			topTier -= 1;
			UpdateViewUI();
		}
	}

	public void OnNextClick() {
		if (topTier < GameBridge.GetMaxTierId()) {
			topTier += 1;
			UpdateViewUI();
		}
	}

	public void OnMyClick() {
		view = ViewEnum.MY;
		UpdateViewUI();
	}

	private IEnumerator UpdateListAsync(string _shortcutId = null) {
		WWWResponse.BattleLog[] list = null;

		listScrollCtrl.Clear();

		for (int i = 0; i < viewRoots.Length; ++i) {
			viewRoots[i].SetActive(i == (int)view);
		}

		select = -1;
		if (updateTimeCoroutine != null) {
			StopCoroutine(updateTimeCoroutine);
		}

		for (int i = 0; i < tabToggle.Length; ++i) {
			tabToggle[i].value = (i == (int)view);
		}

		if (view == ViewEnum.TOP_RATED) {
			topTierLabel.text = string.Format("{0} {1}", StringTable.GetTier(topTier), StringTable.GetTierName(topTier));
			topTimeLabel.text = string.Empty;
			topArrowToggle[0].SetActive(topTier > (int)GameBridge.Setting.TV_TIER_MIN);
			topArrowToggle[1].SetActive(topTier < GameBridge.GetMaxTierId());
			listEmptyLabel.text = StringTable.Get("BATTLELOG_BEST_SEARCHING");

			// requestTier is captured so the response is cached under the tier that was asked for
			// even if topTier changes first; a null tv_arena is stored as an empty array so the
			// wait below ends.
			if (!topList.TryGetValue(topTier, out list)) {
				int requestTier = topTier;
				WWWHelper.TvArenaList(requestTier, delegate (WWWResponse.TvArenaList _response) {
					if (WWWError.IsSuccess(_response)) {
						WWWResponse.BattleLog[] r = _response.tv_arena ?? new WWWResponse.BattleLog[0];
						topList[requestTier] = r;
						list = r;
						return true;
					}
					return false;
				});
			}
		} else if (view == ViewEnum.MY) {
			listEmptyLabel.text = StringTable.Get("BATTLELOG_NONE");

			if (myList == null) {
				WWWHelper.GetBattleList(delegate (WWWResponse.BattleList _response) {
					if (WWWError.IsSuccess(_response)) {
						list = myList = _response.battle_list;
						return true;
					}
					return false;
				});
			} else {
				list = myList;
			}
		} else if (view == ViewEnum.OPEN_FILE) {
			// 로컬 .zrpl 파일 목록 (다운로드 없음)
			list = openedFiles = OpenedFileRows();
			// Open File rows are rebuilt from the picker on each load with no request, and keep
			// the picker's order because no sort is applied below.
			listEmptyLabel.text = StringTable.Get("ZRPL_OPEN_EMPTY");
			if (openFilesHitArea != null) {
				openFilesHitArea.enabled = !SWFA.Port.ReplayFilePicker.Busy;
			}
		}

		// Waits at least one frame; if a request fails, list stays null and this loop waits until
		// a later UpdateViewUI stops the coroutine.
		do {
			yield return null;
		} while (list == null);

		if (view == ViewEnum.TOP_RATED) {
			// Descending by good_count, then view_count, then score, then play time; e.g. two logs
			// with 5 likes each are ordered by views. Sorting is in place, so the cached topList
			// array is reordered too.
			Array.Sort(list, (WWWResponse.BattleLog _a, WWWResponse.BattleLog _b) => {
				int i = _b.good_count.CompareTo(_a.good_count);
				if (i == 0) {
					i = _b.view_count.CompareTo(_a.view_count);
				}
				if (i == 0) {
					i = _b.score.CompareTo(_a.score);
				}
				if (i == 0) {
					i = _b.play_utc_time.CompareTo(_a.play_utc_time);
				}
				return i;
			});
		} else if (view == ViewEnum.MY) {
			Array.Sort(list, (WWWResponse.BattleLog _a, WWWResponse.BattleLog _b) => {
				return _b.play_utc_time.CompareTo(_a.play_utc_time);
			});
		}

		listEmptyToggle.SetActive(list.Length == 0);

		int shortcutIndex = -1;
		if (!string.IsNullOrEmpty(_shortcutId)) {
			for (int i = 0; i < list.Length; ++i) {
				if (string.Equals(list[i].replay_id, _shortcutId, StringComparison.Ordinal)) {
					shortcutIndex = i;
					break;
				}
			}
		}

		// init
		listScrollCtrl.Initialize(listParent[(int)view], listPanel[(int)view], listScroll[(int)view]);
		// The scroll starts at the shortcut row, or at 0 when there is no shortcut or it was not
		// found.
		listScrollCtrl.SetDataStart(Mathf.Max(0, shortcutIndex));
		listScrollCtrl.SetDataCount(list.Length);
		listScrollCtrl.Update();

		if (!string.IsNullOrEmpty(_shortcutId)) {
			if (shortcutIndex < 0) {
				MainSystem.ui.main.Popup.CreateToast("INBOX_MSG_HILIGHT_DELETED");
			} else {
				SummaryItem item = listScrollCtrl.FindItem(shortcutIndex);
				if (item != null) {
					OnDetailClick(item);
				}
			}
		}

		if (view == ViewEnum.TOP_RATED) {
			updateTimeCoroutine = StartCoroutine(UpdateTimeAsync((LeftTimer)GetNextResetTime()));
		}
	}

	/// <summary>
	/// For 0.25 seconds of TimerManager.deltaTime it lays out the rows every frame and keeps the
	/// scroll spring aimed at _focus; the first pass creates the spring, later passes retarget it.
	/// </summary>
	private IEnumerator RepositionAsync(SummaryItem _focus) {
		SpringPanel _spring = null;
		float _t = 0f;
		while (true) {
			listScrollCtrl.Reposition();
			if (_focus != null) {
				if (_spring == null) {
					_spring = listScrollCtrl.MoveTo(_focus.transform.position);
				} else {
					_spring.target = listScrollCtrl.GetSpringPosition(_focus.transform.position);
				}
			}

			if (_t >= 0.25f) {
				break;
			}
			yield return null;
			_t += TimerManager.deltaTime;
		}
	}

	/// <summary>
	/// When the countdown completes, every cached tier is dropped and the view reloads, so the
	/// current tier is requested again.
	/// </summary>
	private IEnumerator UpdateTimeAsync(LeftTimer _timer) {
		bool isComplete;
		do {
			topTimeLabel.text = _timer.LeftTimeText;
			isComplete = _timer.IsComplete;
			yield return null;
		} while (!isComplete);
		topList.Clear();
		UpdateViewUI();
	}
}
}
