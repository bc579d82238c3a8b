/*
 * Builds the inline detail panel under a battle-log row: one PlayerItem per participant, split
 * into the viewer's side (id 0) and the other side (id 1), and placed in the leader or no-leader
 * grid by battle mode. After the grid is repositioned, Rearrange sizes the background and places
 * the separator and both faction icons from the per-side counts.
 */
using System.Collections.Generic;
using UnityEngine;

namespace BattleLogUI {
public class DetailItem : MonoBehaviour {
	[SerializeField] private UISprite		infoBackgroundSprite = default;
	[SerializeField] private float			infoBackgroundMargin = 150f;
	[SerializeField] private Transform		infoSeparatorSprite = default;
	[SerializeField] private PlayerItem		infoPlayerPrefab = default;
	[SerializeField] private PlayerItem		infoPlayerTotalWarPrefab = default;
	[SerializeField] private UIGrid			infoPlayerGrid = default;
	[SerializeField] private UIGrid			infoPlayerTotalWarGrid = default;
	[SerializeField] private UISprite[]		infoFactionSprite = default;

	private WWWResponse.BattleLog			data = default;
	private Dictionary<int, PlayerItem>		playerTable = new Dictionary<int, PlayerItem>();
	private float[]							playerCount = new float[2];

	public void UpdateUI(int _factionId, WWWResponse.BattleLog _data) {
		data = _data;

		// Looping to the larger of the new player count and the pooled rows hides rows left from a
		// longer earlier log.
		int playerCount = Mathf.Max(data.battle_detail.Length, playerTable.Count);
		this.playerCount[0] = 0f;
		this.playerCount[1] = 0f;

		//기존 UI 숨김 처리 및 새로운 UI 구현
		var bNoLeader = ((BattleEnum)data.mode).IsNoLeader();

		UIGrid grid = null;
		if (bNoLeader) {
			infoPlayerGrid.gameObject.SetActive(false);
			infoPlayerTotalWarGrid.gameObject.SetActive(true);
			grid =infoPlayerTotalWarGrid; ;
		}
		else
		{
			infoPlayerGrid.gameObject.SetActive(true);
			infoPlayerTotalWarGrid.gameObject.SetActive(false);
			grid = infoPlayerGrid;
		}

		for (int i = 0; i < playerCount; ++i)
		{
			PlayerItem item = GetPlayer(i, bNoLeader);
			if (i < data.battle_detail.Length) {
				var player = data.battle_detail[i];
				var prop = GameBridge.GetCardProperty(player.GetCardId(0));
				int id = player.faction == _factionId ? 0 : 1;

				item.gameObject.SetActive(true);
				// Names begin with the side id, e.g. 0_3 before 1_0, which keeps each side's rows
				// together when the grid orders children by name.
				item.name = string.Format("{0}_{1}", id, i);

				item.transform.parent = grid.transform;
				item.transform.localScale = Vector3.one;
				item.UpdateUI(player);
				this.playerCount[id]++;
				if (prop != null) {
					infoFactionSprite[id].spriteName = StringTable.GetFactionSprite(prop.FACTION);
				}
			}
			else
			{
				item.gameObject.SetActive(false);
			}
		}
		grid.Reposition();
		var interval = grid.cellHeight;
		// No-leader rows are spaced at 1.4 times the grid cell height for the layout below.
		if(bNoLeader)
		{
			interval *=1.4f;
		}
		 
		Rearrange(grid.transform.localPosition.y - 48f, interval);
	}

	private void Rearrange(float _from, float _interval) {
		// With 4 players, 2 per side, interval 100, _from 0 and margin 150: the last row is at
		// -300, the background 450 high, the separator at -150 (side 0 holds 2 of 4), icon 0 at
		// -50 and icon 1 at -250.
		float to = _from - (data.battle_detail.Length - 1) * _interval;
		float height = (data.battle_detail.Length - 1) * _interval + infoBackgroundMargin;

		infoBackgroundSprite.height = Mathf.RoundToInt(height);
		Vector3 lp = infoSeparatorSprite.localPosition;
		lp.y = Mathf.Lerp(_from, to, playerCount[0] / (playerCount[0] + playerCount[1]));
		infoSeparatorSprite.localPosition = lp;

		lp = infoFactionSprite[0].transform.localPosition;
		lp.y = Mathf.Lerp(_from, _from - (playerCount[0] - 1f) * _interval, 0.5f);
		infoFactionSprite[0].transform.localPosition = lp;

		lp = infoFactionSprite[1].transform.localPosition;
		lp.y = Mathf.Lerp(to, to + (playerCount[1] - 1f) * _interval, 0.5f);
		infoFactionSprite[1].transform.localPosition = lp;
	}

	private PlayerItem GetPlayer(int _index, bool _isNoLeaderMode)
	{
		PlayerItem item;
		// Rows are pooled by index and replaced when their leader or no-leader type differs;
		// DestroyImmediate removes the old row at once, before the grid is repositioned.
		if (!playerTable.TryGetValue(_index, out item) || item.IsTotalWarItem() != _isNoLeaderMode)
		{
			if(item!=null)
			{
				playerTable.Remove(_index);
				Object.DestroyImmediate(item.gameObject);
			}

			item = playerTable[_index] = ResourceManager.Instantiate<PlayerItem>(_isNoLeaderMode ? infoPlayerTotalWarPrefab:infoPlayerPrefab);
		}
		return item;
	}
}
}
