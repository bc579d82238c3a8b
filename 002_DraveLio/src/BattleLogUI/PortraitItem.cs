/*
 * Fills one battle log portrait with a foil card image, tints for the portrait and its background,
 * and a marker shown only for the player themself.
 */
using UnityEngine;

namespace BattleLogUI
{
	public class PortraitItem : MonoBehaviour
	{
		[SerializeField] private UISprite infoPortraitSprite;
		[SerializeField] private FoilCardItem infoFoilCard;
		[SerializeField] private GameObject infoSelfToggle;
		[SerializeField] private UISprite infoBackgroundSprite;

		public void UpdateUI(int _cardId, int _foilId, bool _isSelf, Color _color, Color _bgColor)
		{
			infoFoilCard.SetPortraitC(_cardId, _foilId);
			// The frame effect is switched off on every update, whatever card or foil is shown.
			infoFoilCard.SetFrameEffectVisible(false);

			this.infoPortraitSprite.color = _color;
			this.infoBackgroundSprite.color = _bgColor;

			this.infoSelfToggle.SetActive(_isSelf);
		}
	}
}
