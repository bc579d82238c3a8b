using System;
using System.Collections;
using UnityEngine;

namespace BattleLogUI {
/// <summary>
/// One battle log row of BattleLogPopup's list: both sides' leaders, score, result and age, with
/// share, play and detail buttons. The local side (the player's own faction, or the date faction
/// for top-rated logs and logs without the player) is shown left, as in DetailItem and DetailPopup.
/// A DetailItem handed over by ShowDetail unfolds under detailRoot and counts in GetSize.
/// </summary>
public class SummaryItem : MonoBehaviour, IScrollContollerItem {
	// Result
	[SerializeField] private UILabel		resultLabel = default;
	[SerializeField] private Color[]		resultColor = default;		// defeat, draw, victory
	[SerializeField] private UILabel[]		scoreLabel = default;		// left, right
	[SerializeField] private UISprite[]		factionSprite = default;	// left, right
	[SerializeField] private UILabel		timeLabel = default;
	// Players
	[SerializeField] private PortraitItem[]	leftPortrait = default;
	[SerializeField] private PortraitItem[]	rightPortrait = default;
	[SerializeField] private Color[]		portraitColor = default;	// defeat, draw, victory
	[SerializeField] private Color[]		portraitBgColor = default;	// defeat, draw, victory
	// Replay counts (not for opened files)
	[SerializeField] private GameObject		countToggle = default;
	[SerializeField] private UILabel		viewCountLabel = default;
	[SerializeField] private UILabel		goodCountLabel = default;
	[SerializeField] private GameObject		newToggle = default;
	[SerializeField] private GameObject		likeToggle = default;
	// Buttons
	[SerializeField] private GameObject		shareButton = default;
	[SerializeField] private GameObject		detailButton = default;
	// Detail
	[SerializeField] private Transform		detailRoot = default;
	[SerializeField] private GameObject		detailOpenToggle = default;
	[SerializeField] private float			detailDuration = 0.25f;

	/// <summary>
	/// Seconds between two shares; the same wait SharePopup names when the server refuses one.
	/// </summary>
	private const long						SHARE_COOLTIME = 60L;

	private WWWResponse.BattleLog			data = default;
	private int								factionId = -1;
	private DetailItem						detail = default;
	/// <summary>
	/// How far the detail is unfolded, 0 to 1; it scales the detail's height.
	/// </summary>
	private float							detailRate = 0f;
	private Coroutine						detailCoroutine = null;
	private int								drawFrame = -1;

	public event Action<int, WWWResponse.BattleLog>			OnShareClickEvent;
	public event Action<int, WWWResponse.BattleLog, bool>	OnPlayClickEvent;
	public event Action<SummaryItem>						OnDetailClickEvent;

	public float GetSize() {
		Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds(transform);
		return bounds.size.y;
	}

	public void UpdateUI(ViewEnum _view, WWWResponse.BattleLog _data, ReplayViewsManager _rvm) {
		data = _data;
		drawFrame = Time.frameCount;

		// A reused row drops the detail of the row it showed before.
		DropDetail();

		// Top-rated logs carry no own faction, so the date decides the side, as in the play focus.
		factionId = -1;
		if (_view != ViewEnum.TOP_RATED) {
			factionId = data.GetFactionIdOfUsn(MainSystem.user.Usn);
		}
		if (factionId == -1) {
			factionId = data.GetFactionIdOfDate();
		}

		// result index per side: 0 defeat, 1 draw, 2 victory
		int[] result = new int[2];
		if (data.win_faction == TeamType.Neutral.ToInt()) {
			result[0] = result[1] = 1;
		} else {
			result[0] = data.win_faction == factionId ? 2 : 0;
			result[1] = 2 - result[0];
		}
		resultLabel.text = StringTable.Get(result[0] == 2 ? STRING_CATEGORY.RESULT_VICTORY : result[0] == 1 ? STRING_CATEGORY.RESULT_DRAW : STRING_CATEGORY.RESULT_DEFEAT);
		resultLabel.color = resultColor[result[0]];

		bool isDark = factionId == TeamType.Dark.ToInt();
		scoreLabel[0].text = StringTable.GetNumber("G", isDark ? data.DarkScore : data.LightScore);
		scoreLabel[1].text = StringTable.GetNumber("G", isDark ? data.LightScore : data.DarkScore);
		timeLabel.text = string.Format(StringTable.Get("BATTLELOG_AGO"), TimeUtil.GetTimeText(TimerManager.currServerTime - data.play_utc_time));

		// Players fill their side's portraits in battle_detail order; unused slots are hidden.
		bool bNoLeader = ((BattleEnum)data.mode).IsNoLeader();
		int[] count = new int[2];
		for (int i = 0; i < data.battle_detail.Length; ++i) {
			var player = data.battle_detail[i];
			int id = player.faction == factionId ? 0 : 1;
			PortraitItem[] portraits = id == 0 ? leftPortrait : rightPortrait;
			if (count[id] >= portraits.Length) {
				continue;
			}
			int cardId = player.GetCardId(0);
			var prop = GameBridge.GetCardProperty(cardId);
			if (prop != null) {
				factionSprite[id].spriteName = StringTable.GetFactionSprite(prop.FACTION);
				// A hidden leader shows the faction's placeholder card, as in the clan chat replay.
				if (bNoLeader) {
					cardId = prop.FACTION == 1 ? 8002 : 8003;
				}
			}
			PortraitItem portrait = portraits[count[id]++];
			portrait.gameObject.SetActive(true);
			portrait.UpdateUI(cardId, player.foil_id, player.usn == MainSystem.user.Usn, portraitColor[result[id]], portraitBgColor[result[id]]);
		}
		for (int i = count[0]; i < leftPortrait.Length; ++i) {
			leftPortrait[i].gameObject.SetActive(false);
		}
		for (int i = count[1]; i < rightPortrait.Length; ++i) {
			rightPortrait[i].gameObject.SetActive(false);
		}

		// Opened files are only played: no counts, no share and no detail.
		bool isServerLog = _view != ViewEnum.OPEN_FILE;
		countToggle.SetActive(isServerLog);
		shareButton.SetActive(isServerLog);
		detailButton.SetActive(isServerLog);
		if (isServerLog) {
			viewCountLabel.text = StringTable.GetNumber("N0", data.view_count);
			goodCountLabel.text = StringTable.GetNumber("N0", data.good_count);
			ReplayViewsManager.ReplayItem item = _rvm.Get(data.replay_id, data.play_utc_time);
			newToggle.SetActive(!item.IsView);
			likeToggle.SetActive(item.IsLike);
		} else {
			newToggle.SetActive(false);
			likeToggle.SetActive(false);
		}
	}

	/// <summary>
	/// Takes the detail panel over and unfolds it after _delay seconds; a row drawn in this same
	/// frame (recycled by the list) shows it unfolded at once, since the list lays it out now.
	/// </summary>
	public void ShowDetail(DetailItem _detail, float _delay = 0f) {
		if (detail != _detail) {
			DropDetail();
			detail = _detail;
			detail.transform.parent = detailRoot;
			detail.transform.localPosition = Vector3.zero;
			detail.gameObject.SetActive(true);
			detail.UpdateUI(factionId, data);
		}
		if (Time.frameCount == drawFrame) {
			detailRate = 1f;
		}
		detailOpenToggle.SetActive(true);
		StartDetail(1f, _delay);
	}

	/// <summary>
	/// Folds the detail away; it is hidden at the end unless another row has taken it meanwhile.
	/// </summary>
	public void HideDetail() {
		if (detail == null) {
			return;
		}
		detailOpenToggle.SetActive(false);
		StartDetail(0f, 0f);
	}

	public void OnShareClick() {
		long left = DraveLioDK.GetLong("BattleLog.LastShareTime") + SHARE_COOLTIME - TimerManager.currServerTime;
		if (left > 0) {
			MainSystem.ui.main.Popup.CreateToastFormat(StringTable.Get("BATTLELOG_REPLAY_MSG_RETRY"), TimeUtil.GetTimeText(left));
			return;
		}
		if (OnShareClickEvent != null) {
			OnShareClickEvent(factionId, data);
		}
	}

	public void OnPlayClick() {
		if (OnPlayClickEvent != null) {
			OnPlayClickEvent(factionId, data, false);
		}
	}

	public void OnDetailClick() {
		if (OnDetailClickEvent != null) {
			OnDetailClickEvent(this);
		}
	}

	private bool HasDetail() {
		return detail != null && detail.transform.parent == detailRoot;
	}

	private void DropDetail() {
		if (detailCoroutine != null) {
			StopCoroutine(detailCoroutine);
			detailCoroutine = null;
		}
		if (HasDetail()) {
			detail.gameObject.SetActive(false);
		}
		detail = null;
		detailRate = 0f;
		detailOpenToggle.SetActive(false);
	}

	private void StartDetail(float _to, float _delay) {
		if (detailCoroutine != null) {
			StopCoroutine(detailCoroutine);
		}
		detail.transform.localScale = new Vector3(1f, detailRate, 1f);
		detailCoroutine = StartCoroutine(DetailAsync(_to, _delay));
	}

	private IEnumerator DetailAsync(float _to, float _delay) {
		for (float t = 0f; t < _delay; t += TimerManager.deltaTime) {
			yield return null;
		}
		// Stops as soon as another row takes the detail over.
		while (HasDetail()) {
			detailRate = Mathf.MoveTowards(detailRate, _to, detailDuration > 0f ? TimerManager.deltaTime / detailDuration : 1f);
			detail.transform.localScale = new Vector3(1f, detailRate, 1f);
			if (detailRate == _to) {
				break;
			}
			yield return null;
		}
		detailCoroutine = null;
		if (_to <= 0f || !HasDetail()) {
			DropDetail();
		}
	}
}
}
