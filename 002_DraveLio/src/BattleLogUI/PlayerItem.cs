using System.Collections.Generic;
using UnityEngine;

namespace BattleLogUI
{
	public class PlayerItem : MonoBehaviour
	{
		[SerializeField] private FoilCardItem infoPortraitSprite;
		[SerializeField] private GameObject infoSelfToggle;

		[SerializeField] private UILabel infoLevelLabel;
		[SerializeField] private UILabel infoNickLabel;
		[SerializeField] private UILabel infoClanLabel;
		[SerializeField] private UILabel infoPlayerLabel;
		[SerializeField] private UILabel infoTowerLabel;

		[SerializeField] private CardItem cardPrefab;
		[SerializeField] private UIGrid cardGrid;

		[SerializeField] private UIGrid supportCardAreaGrid;

		[SerializeField] private TopRankingUI topRank;

		private WWWResponse.BattleLog.Player data;
		private Dictionary<int, CardItem> cardTable = new Dictionary<int, CardItem>();

		public void UpdateUI(WWWResponse.BattleLog.Player _data)
		{
			this.data = _data;

			if (infoPortraitSprite != null)
				infoPortraitSprite.SetPortraitA(data.GetCardId(0), data.foil_id);
			if (infoSelfToggle != null)
				infoSelfToggle.SetActive(data.usn == MainSystem.user.Usn);
			if (infoLevelLabel != null)
				infoLevelLabel.text = StringTable.GetLevel(data.GetCardLevel(0));
			if (infoNickLabel != null)
				infoNickLabel.text = data.NickName;
			if (infoClanLabel != null)
				infoClanLabel.text = data.ClanName;
			if (infoPlayerLabel)
				infoPlayerLabel.text = data.kill_leader.ToString();
			if (infoTowerLabel)
				infoTowerLabel.text = data.broken_tower.ToString();

			if (topRank)
				topRank.UpdateUI(_data.ranking);

			// Slot 0 is the leader, already shown by the portrait and level labels, so normal
			// items lay out cards from slot 1; total war items include slot 0 in the grids.
			int minIndex;
			if (IsTotalWarItem())
				minIndex = 0;
			else
				minIndex = 1;
			// Slots past the deck's length up to the deck maximum show as locked; a longer deck is
			// shown in full.
			int maxCount = Mathf.Max(MainSystem.CARD_IN_DECK_MAX_COUNT, data.cardDeck.Length);
			for (int i = minIndex; i < maxCount; i++) {
				CardItem card = GetCard(i);
				if (i < data.cardDeck.Length)
					card.UpdateInfoUI(data.GetCardId(i), data.foil_id, data.GetCardLevel(i));
				else
					card.UpdateLockUI(i + 1);
			}
			// Cards may have moved between the total war grids, so both are laid out again.
			if (IsTotalWarItem()) {
				cardGrid.repositionNow = true;
				supportCardAreaGrid.repositionNow = true;
			}
		}

		private CardItem GetCard(int _index)
		{
			CardItem card;
			// Cards are created once per slot and reused; total war items pick the grid again on
			// every call because the card type in a slot can differ between players.
			bool isNew = (false == cardTable.TryGetValue(_index, out card));
			if (isNew || IsTotalWarItem()) {
				if (isNew)
					card = cardTable[_index] = ResourceManager.Instantiate(this.cardPrefab);
				// The grid is chosen from the card now in that slot; a new card whose type is
				// neither deploy nor support, or has no property, stays unparented.
				if (IsTotalWarItem()) {
					CardProperty cardProperty = GameBridge.GetCardProperty(data.GetCardId(_index));
					if (cardProperty != null) {
						if (GameEntityMajorTypeExtension.IsTotalWarDeployCard((GameEntityMajorType)cardProperty.TYPE.Value))
							card.transform.parent = cardGrid.transform;
						else if (GameEntityMajorTypeExtension.IsTotalWarSupportCard((GameEntityMajorType)cardProperty.TYPE.Value))
							card.transform.parent = supportCardAreaGrid.transform;
					}
				}
				else
					card.transform.parent = cardGrid.transform;
				// Reset scale after reparenting so the grid's scale is not applied twice.
				card.transform.localScale = Vector3.one;
			}
			return card;
		}

		public void OnLeaderClick()
		{
			CardInfoPopup.Show(data.GetCardId(0), data.foil_id, data.GetCardLevel(0), 0, CardInfoEnum.BATTLELOG_CARDINFO);
		}

		/// <summary>
		/// Total war layout is marked only by the support grid being assigned in the prefab.
		/// </summary>
		public bool IsTotalWarItem()
		{
			return (supportCardAreaGrid != null);
		}
	}
}
