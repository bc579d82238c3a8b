/*
 * Implements IRewardCardPack as a pack built in code, holding currency amounts and an array of
 * reward cards. One constructor wraps a single card with every currency at zero; the other takes
 * the currencies and a card list. The rune, rune material and common item arrays are never
 * assigned in this class, so they stay null.
 */
using System.Collections.Generic;

public class CustomRewardCardPack : IRewardCardPack
{
	public long RewardGold { get; private set; }
	public long RewardCash { get; private set; }
	public long RewardMileage { get; private set; }
	public long RewardEventCoinID { get; private set; }
	public long RewardEventCoin { get; private set; }
	public IRewardCard[] RewardCardList { get; private set; }
	public IRewardEquipItem[] RewardRuneList { get; private set; }
	public IRewardCommonItem[] RewardRuneMaterialList { get; private set; }
	public IRewardCommonItem[] RewardCommonItemList { get; private set; }

	public CustomRewardCardPack(int _cardId, int _count)
	{
		this.RewardGold = 0;
		this.RewardCash = 0;
		this.RewardMileage = 0;
		this.RewardEventCoin = 0;
		this.RewardEventCoinID = 0;
		this.RewardCardList = new IRewardCard[1];
		// The pack holds exactly one card, and 0 is passed as the card's third constructor
		// argument.
		this.RewardCardList[0] = new CustomRewardCard(_cardId, _count, 0);
	}

	public CustomRewardCardPack(long rewardGold, long rewardCash, long rewardMileage, long rewardEventCoin, long rewardEventCoinID, List<CustomRewardCard> cardList)
	{
		this.RewardGold = rewardGold;
		this.RewardCash = rewardCash;
		this.RewardMileage = rewardMileage;
		this.RewardEventCoin = rewardEventCoin;
		this.RewardEventCoinID = rewardEventCoinID;
		// ToArray copies the list into a new array, so later changes to cardList do not reach the
		// pack. A null cardList throws here.
		IRewardCard[] cards = cardList.ToArray();
		this.RewardCardList = cards;
	}
}
