/*
 * Shows one tutorial reward slot. UpdateUI takes the reward's product type and value, turns on one
 * of three display groups (default, card, or card-select), and looks up an icon key, an optional
 * effect and a caption for that type. It then pushes these to the label and to defaultSprite, and
 * shows or hides every received marker from _isReceive.
 */
using UnityEngine;

namespace MenuGuideUI
{
    public class TutorialRewardItem : MonoBehaviour
    {
        [SerializeField]
        private GameObject defaultToggle;
        [SerializeField]
        private PackImgSetting defaultSprite;
        [SerializeField]
        private GameObject cardToggle;
        [SerializeField]
        private UISprite[] cardSprite;
        [SerializeField]
        private GameObject cardSelectToggle;
        [SerializeField]
        private UILabel nameLabel;

        [SerializeField]
        private GameObject[] receiveToggle;

        /// <summary>
        /// Called once per slot by TutorialRewardWidget, which passes whether the player has
        /// already earned this reward.
        /// </summary>
        public void UpdateUI(bool _isReceive, TutorialRewardProperty _data)
        {
            ProductEnum productEnum = (ProductEnum)_data.REWARD_TYPE.Value;
            int rewardValue = (int)_data.REWARD_VALUE;

            // Exactly one group is active: Card shows cardToggle, CardSelect shows
            // cardSelectToggle, and every other type shows defaultToggle.
            defaultToggle.SetActive(productEnum != ProductEnum.Card && productEnum != ProductEnum.CardSelect);
            cardToggle.SetActive(productEnum == ProductEnum.Card);
            cardSelectToggle.SetActive(productEnum == ProductEnum.CardSelect);

            // For Card and CardSelect, sprKeyName and effect are never reassigned below, but
            // defaultToggle is hidden for those two types.
            string sprKeyName = string.Empty;
            string effect = string.Empty;
            string desc = string.Empty;

            switch (productEnum)
            {
                case ProductEnum.Gold:
                    sprKeyName = StringTable.GetPriceSprite(ProductPriceEnum.Gold);
                    // The amount is formatted with the "N0" pattern, and the caption text comes
                    // from the key "ITEM_" followed by the reward type.
                    desc = string.Format("{0} {1}", StringTable.GetNumber("N0", rewardValue), StringTable.Get(string.Format("ITEM_{0}", _data.REWARD_TYPE)));
                    break;
                case ProductEnum.Cash:
                    sprKeyName = StringTable.GetPriceSprite(ProductPriceEnum.Cash);
                    desc = string.Format("{0} {1}", StringTable.GetNumber("N0", rewardValue), StringTable.Get(string.Format("ITEM_{0}", _data.REWARD_TYPE)));
                    break;
                case ProductEnum.Mileage:
                    sprKeyName = StringTable.GetPriceSprite(ProductPriceEnum.Mileage);
                    desc = string.Format("{0} {1}", StringTable.GetNumber("N0", rewardValue), StringTable.Get(string.Format("ITEM_{0}", _data.REWARD_TYPE)));
                    break;
                case ProductEnum.Card:
                    // Here rewardValue is a card ID. cardSprite[0] gets the portrait and
                    // cardSprite[1] gets the grade, so the array needs at least two entries.
                    CardProperty cardData = GameBridge.GetCardProperty(rewardValue);

                    StringTable.GetPortraitA(cardSprite[0], (int)cardData.CARD_ID, (int)cardData.TYPE);
                    StringTable.GetGradeSprite(cardSprite[1], (int)cardData.GRADE);

                    desc = StringTable.GetCardName(rewardValue);
                    break;
                case ProductEnum.Pack:
                    PackProperty packData = GameBridge.GetPack(rewardValue, true);

                    // When no pack is found, the icon falls back to "CARDPACK_01" and effect is
                    // left as it was.
                    if (packData != null)
                    {
                        sprKeyName = packData.RESOURCE;
                        effect = packData.EFFECT;
                    }
                    else
                    {
                        sprKeyName = "CARDPACK_01";                        
                    }

                    desc = StringTable.GetCardPackName(rewardValue);
                    break;
                case ProductEnum.PremiumBooster:
                    sprKeyName = StringTable.GetPremiumBoosterSprite(rewardValue);
                    // The value is scaled by 3600 using long arithmetic before it is formatted as
                    // time text; for example, 24 becomes 86400.
                    desc = string.Format("{0} {1}", StringTable.Get("ITEM_8"), TimeUtil.GetTimeText(rewardValue * 3600L));
                    break;
                case ProductEnum.Package:
                    sprKeyName = "CARDPACK_01";
                    desc = StringTable.Get(string.Format("PACKAGE_{0}", rewardValue));
                    break;
                case ProductEnum.CardSelect:
                    desc = StringTable.Get(string.Format("PICK_ID_{0}", rewardValue));
                    break;
            }

            // A product type not handled above leaves desc, sprKeyName and effect at their initial
            // values.
            nameLabel.text = desc;
            defaultSprite.Set(sprKeyName, effect);
            // Runs after Set, so the sizing uses the newly assigned sprite.
            defaultSprite.MakePixelPerfectBasedOnHeight();

            for (int i = 0; i < receiveToggle.Length; i++)
            {
                receiveToggle[i].SetActive(_isReceive);
            }
        }
    }
}
