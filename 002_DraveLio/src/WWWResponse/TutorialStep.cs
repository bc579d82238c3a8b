/*
 * Tutorial step result that also serves as an IRewardCardPack. It returns reward_pack, slot_id,
 * tutorial info and a deck list, and it exposes added_card_list as the reward cards.
 */
namespace WWWResponse
{

    public class TutorialStep : Empty, IRewardCardPack
    {
        public int reward_pack;
        public int slot_id;

        public Login.TutorialInfo[] tutorialinfo;
        public Login.Deck[] deck_list;
        public AddedCard[] added_card_list;

        /// <summary>
        /// Gold, cash, mileage and both event coin values are fixed at 0; only RewardCardList reads
        /// a field.
        /// </summary>
        public long RewardGold { get { return 0; } }
        public long RewardCash { get { return 0; } }
        public long RewardMileage { get { return 0; } }
        public IRewardCard[] RewardCardList { get { return added_card_list; } }

        public IRewardEquipItem[] RewardRuneList { get;private set; }
        public IRewardCommonItem[] RewardRuneMaterialList { get;private set; }

        public long RewardEventCoinID { get { return 0; } }
        public long RewardEventCoin { get { return 0; } }

        public IRewardCommonItem[] RewardCommonItemList { get; private set; }
    }
}
