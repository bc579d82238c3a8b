/*
 * Shows one deck slot either as a card, with portrait, grade sprite and level, or as a locked slot
 * with the tier that unlocks it; a click opens the card info popup or a toast naming that tier.
 */
using DG.Tweening;
using UnityEngine;

namespace BattleLogUI {
public class CardItem : MonoBehaviour {
	[SerializeField] private GameObject	infoToggle = default;
	[SerializeField] private UISprite	infoPortraitSprite = default;
	[SerializeField] private UISprite	infoGradeSprite = default;
	[SerializeField] private UILabel	infoLevelLabel = default;

	// for lock
	[SerializeField] private GameObject	lockToggle = default;
	[SerializeField] private GameObject	lockTierToggle = default;
	[SerializeField] private UISprite[]	lockTierSprite = default;

	private bool			isInfo = default;
	private CardInfoEnum	infoType = CardInfoEnum.SHOP_CARDINFO;
	private int				cardId = default;
	private int				foilId = default;
	private int				level = default;
	private int				tier = default;
	
	/// <summary>
	/// Stores the info type for OnClick; UpdateInfoUI calls this with the default type, so any
	/// other info type must be set after UpdateInfoUI.
	/// </summary>
	public void UpdateToggleUI(bool _isInfo, CardInfoEnum _infoType = CardInfoEnum.SHOP_CARDINFO) {
		isInfo = _isInfo;
		infoType = _infoType;
		infoToggle.SetActive(isInfo);
		lockToggle.SetActive(!isInfo);
	}

	public void UpdateInfoUI(int _cardId, int _foilId, int _level) {
		cardId = _cardId;
		foilId = _foilId;
		level = _level;

		UpdateToggleUI(true);

        var prop = GameBridge.GetCardProperty(cardId);
        StringTable.GetPortraitA(infoPortraitSprite, prop.CARD_ID, -1);
        StringTable.GetGradeSprite(infoGradeSprite, prop.GRADE);
		infoLevelLabel.text = StringTable.GetLevel(_level);
	}

	public void UpdateLockUI(int _slot) {
		UpdateToggleUI(false);

		tier = GameBridge.GetUnlockSlotTier(_slot);
		// A negative unlock tier hides the tier marker and also makes a click show nothing.
		lockTierToggle.SetActive(tier >= 0);
		for (int i = 0; i < lockTierSprite.Length; ++i) {
			lockTierSprite[i].spriteName = StringTable.GetTierSprite(tier);
		}
	}

	private void OnClick() {
		if (isInfo) {
			CardInfoPopup.Show(cardId, foilId, level, 0, infoType);
		} else {
			if (tier >= 0) {
				MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("DECK_EMPTY_CARD_TIP"), tier));
			}
		}
	}
}
}
