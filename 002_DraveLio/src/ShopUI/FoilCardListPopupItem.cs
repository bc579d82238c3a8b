/*
 * Draws one foil card entry: the card with its foil item, locked or unlocked by tier, a name
 * label, and the training skill looked up for the card. Each call instantiates a new card under
 * cardParent.
 */
using LeaderTraining;
using TORRALOR;
using UnityEngine;

namespace ShopUI
{
    public class FoilCardListPopupItem : MonoBehaviour
    {
        [SerializeField] private Transform cardParent;
        [SerializeField] private CardItem cardPrefab;
        [SerializeField] private UILabel infoNameLabel;
        [SerializeField] private UISprite skillSprite;
        [SerializeField] private UILabel skillTitleLabel;
        [SerializeField] private UILabel skillDescLabel;

        public void UpdateUI(FoilPackProperty _foilPackProp, int _tier)
        {
            var cardProp = GameBridge.GetCardProperty(_foilPackProp.CARD_ID);
            var cardItem = ResourceManager.Instantiate(cardPrefab);
            cardItem.transform.parent = cardParent;
            cardItem.transform.localPosition = Vector3.zero;
            cardItem.transform.localScale = Vector3.one;

            // A tier of 0 always unlocks; any other tier unlocks only when it reaches the card's
            // unlock tier. Tier 2 with unlock tier 3 shows the card locked.
            if (_tier == 0 || _tier >= (int)cardProp.UNLOCK_TIER)
            {
                cardItem.UpdateUI(_foilPackProp.CARD_ID, _foilPackProp.FOIL_ITEM_ID);
                cardItem.UpdateLockUI(false);
            }
            else
            {
                cardItem.UpdateUI(_foilPackProp.CARD_ID, _foilPackProp.FOIL_ITEM_ID, CardInfoEnum.LOCK_TIER);
                cardItem.UpdateLockUI(true);
            }

            cardItem.UpdateGrayUI(false, true);
            cardItem.UpdateGrayLeaderUI(false);

            infoNameLabel.text = string.Format(StringTable.Get("FOIL_CARD_PACK_TEXT_FOIL_LABEL"), StringTable.GetCardName(_foilPackProp.CARD_ID));

            // The training key is card id times 100 plus 15; card 1234 gives 123415.
            var trainingData = GameBridge.GetLeaderTrainingInfoProperty(_foilPackProp.CARD_ID * 100 + 15);
            // Without training data the skill sprite and labels keep their earlier content.
            if (trainingData != null)
            {
                Util.SetSpriteName(skillSprite, trainingData.TRAINING_ICON + "_ON");
                skillTitleLabel.text = string.Format(StringTable.Get("TRAINING_TITLE_FOIL"), StringTable.Get(trainingData.TRAINING_TITLE));
                skillDescLabel.text = Description.GetTrainingDesc(trainingData.TRAINING_DESC, (int)trainingData.TRAINING_ID, trainingData.TRAINING_1, trainingData.TRAINING_F, true);
            }
        }
    }
}
