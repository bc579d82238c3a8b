/*
 * Fills a full battle detail popup: each participant gets a pooled PlayerItem in the left grid set
 * when on _factionId's side and the right set otherwise, using the no-leader grids for no-leader
 * modes. Faction sprites, scores and the time since the match follow the same left and right
 * split.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BattleLogUI {
public class DetailPopup : BasePopup {
	[SerializeField] private PlayerItem			infoPlayerPrefab = default;
	[SerializeField] private PlayerItem			infoPlayerTotalWarPrefab = default;
	[SerializeField] private UIGrid[]			infoPlayerGrid = default;
	[SerializeField] private UIGrid[]			infoPlayerTotalWarGrid = default;
	[SerializeField] private UILabel[]			infoScoreLabel = default;
	[SerializeField] private UISprite[]			infoLeftFactionSprite = default;
	[SerializeField] private UISprite[]			infoRightFactionSprite = default;
	[SerializeField] private UILabel			infoTimeLabel = default;

	private WWWResponse.BattleLog				data = default;
	private Dictionary<int, PlayerItem>			playerTable = new Dictionary<int, PlayerItem>();

	public void UpdateUI(int _factionId, WWWResponse.BattleLog _data) {
		data = _data;

		// Iterating up to the pool size as well hides leftover rows when this log has fewer
		// players than an earlier one.
		int playerCount = Mathf.Max(data.battle_detail.Length, playerTable.Count);

		//기존 UI 숨김 처리 및 새로운 UI 구현
		var bNoLeaderMode = ((BattleEnum)data.mode).IsNoLeader();

		for (int i = 0; i < playerCount; ++i) {
			PlayerItem item = GetPlayer(i, bNoLeaderMode);
			if (i < data.battle_detail.Length) {
				var player = data.battle_detail[i];
				var prop = GameBridge.GetCardProperty(player.GetCardId(0));
				int id = player.faction == _factionId ? 0 : 1;
				var sprites = player.faction == _factionId ? infoLeftFactionSprite : infoRightFactionSprite;

				var grid = (bNoLeaderMode ? infoPlayerTotalWarGrid[id] : infoPlayerGrid[id]).transform;
				item.gameObject.SetActive(true);
				item.transform.parent = grid.transform;
				item.transform.localScale = Vector3.one;
				item.UpdateUI(player);
				// Each side's sprites take the faction of a player's first card, so the last
				// player on that side with a known card decides them.
				if (prop != null) {
					for (int j = 0; j < sprites.Length; ++j) {
						sprites[j].spriteName = StringTable.GetFactionSprite(prop.FACTION);
					}
				}
			} else {
				item.gameObject.SetActive(false);
			}
		}
		// Both the leader-mode and the total war grids are repositioned here.
		for(int i = 0; i < infoPlayerGrid.Length; ++i)
		{
			infoPlayerGrid[i].Reposition();
		}
		for(int i = 0; i < infoPlayerTotalWarGrid.Length; ++i)
		{
			infoPlayerTotalWarGrid[i].Reposition();
		}

		int darkScore = data.DarkScore;
		int lightScore = data.LightScore;
		// Scores are shown viewer side first: if _factionId is Dark the left label gets the dark
		// score, otherwise the light score.
		if (_factionId == TeamType.Dark.ToInt()) {
			infoScoreLabel[0].text = StringTable.GetNumber("G", darkScore);
			infoScoreLabel[1].text = StringTable.GetNumber("G", lightScore);
		} else {
			infoScoreLabel[0].text = StringTable.GetNumber("G", lightScore);
			infoScoreLabel[1].text = StringTable.GetNumber("G", darkScore);
		}
		// Seconds elapsed since play_utc_time are formatted and put into the BATTLELOG_AGO text.
		infoTimeLabel.text = string.Format(StringTable.Get("BATTLELOG_AGO"), TimeUtil.GetTimeText(TimerManager.currServerTime - data.play_utc_time));
	}

	private PlayerItem GetPlayer(int _index, bool _isNoLeaderMode) {
		PlayerItem item;
		// A mismatched item is replaced, and the old object is hidden and destroyed.
		if (!playerTable.TryGetValue(_index, out item) || item.IsTotalWarItem() != _isNoLeaderMode) {
			// Destroy only takes effect later in the frame, so the row is deactivated at once
			// first.
			if (item != null) {
				item.gameObject.SetActive(false);
				Destroy(item.gameObject);
			}
			item = playerTable[_index] = ResourceManager.Instantiate<PlayerItem>(_isNoLeaderMode ? infoPlayerTotalWarPrefab : infoPlayerPrefab);
		}
		return item;
	}
}
}
