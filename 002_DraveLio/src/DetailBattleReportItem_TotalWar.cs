/*
 * Variant of the report row that lists the whole deck with no lock slots. The deck is sorted by
 * grade and split in two: cards whose type passes IsTotalWarDeployCard go to the main grid, and
 * the rest go to a supply grid. Observers take their tier from the observer game info rather than
 * match data. Level, portrait, pick marker and score refresh are not set here, and UpdateUI does
 * nothing.
 */
using UnityEngine;
using System;

public class DetailBattleReportItem_TotalWar : DetailBattleReportItem
{
    [SerializeField]
    protected UIGrid supplyCardInfoGrid;

    public override void InitData(int _slotIndex, Int64 _usn, IngameDetailBattleReport _parent)
    {
        slotIndex = _slotIndex;
        targetUsn = _usn;

        playerData = UnitManager.GetPlayerData(targetUsn);
        int tierCode = 1;
        if (MainSystem.ui.Get<Replay>() != null && MainSystem.matchUserList.Count <= 2)
        {
            if (ReplaySystem.Loader.exData != null)
            {
                var userData = ReplaySystem.Loader.exData.FindUserData(targetUsn);
                if (userData != null)
                {
                    tierCode = userData.tier_code;
                }
            }
        }
        // Observers take the tier from the first userinfo entry whose usn matches. This replaces
        // any value read from the replay.
        if (MainSystem.IsObserver)
        {
            foreach (var userInfo in MainSystem.observerInfo.targetGameInfo.userinfo)
            {
                if (userInfo != null && userInfo.usn == _usn)
                {
                    tierCode = userInfo.tier_code;
                    break;
                }
            }
        }

        if (playerData != null)
        {
            labelName.text = playerData.nickname;
            labelClanName.text = (StringTable.Get("CLAN_NOT"));

            MatchUserData? matchData = null;
            if (MainSystem.GetMatchUserData(targetUsn, out matchData))
            {
                if (matchData.Value.clanName != null && matchData.Value.clanName.Length > 0)
                {
                    labelClanName.text = matchData.Value.clanName;
                }

                int[] deck = new int[matchData.Value.decks.Length];
                Array.Copy(matchData.Value.decks, deck, deck.Length);
                // Sorts every entry, including index 0. The comparer is grade descending, then the
                // encoded value ascending.
                Array.Sort(deck, (item1, item2) =>
                {
                    CardProperty item1Property = GameBridge.GetCardProperty(item1 / 100);
                    CardProperty item2Property = GameBridge.GetCardProperty(item2 / 100);

                    if (item2Property.GRADE.Value == item1Property.GRADE.Value)
                    {
                        return item1.CompareTo(item2);
                    }

                    return item2Property.GRADE.Value.CompareTo(item1Property.GRADE.Value);
                });

                for (int i = 0; i < deck.Length; i++)
                {
                    SimpleCardItem cardItem = GetCardItem(deck[i] / 100, deck[i] % 100);

                    // The card's TYPE, cast to GameEntityMajorType, decides its grid: deploy cards
                    // go to cardInfoGrid, all others to supplyCardInfoGrid.
                    UIGrid targetGrid = ((GameEntityMajorType)GameBridge.GetCardProperty(deck[i] / 100).TYPE.Value).IsTotalWarDeployCard() ? cardInfoGrid : supplyCardInfoGrid;

                    cardItem.transform.parent = targetGrid.transform;
                    cardItem.transform.localPosition = Vector3.zero;
                    cardItem.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
                    if (MainSystem.IsObserver)
                    {
                        cardItem.StartPrivateCard();
                    }

                    NGUITools.MarkParentAsChanged(cardItem.gameObject);

                    cardItem.SetActive(true);

                    if (cardItemList.Contains(cardItem) == false)
                    {
                        cardItemList.Add(cardItem);
                    }
                    targetGrid.AddChild(cardItem.transform);
                }

                tierImg.enabled = true;
                tierGradeImg.enabled = true;

                // Same tier split as the base row: tier is tierCode/100, grade is tierCode%100.
                tierImg.spriteName = StringTable.GetTierSprite(tierCode / 100);
                tierGradeImg.spriteName = StringTable.GetTierGradeSprite(tierCode / 100, tierCode % 100);

                topRanking.UpdateUI(matchData.Value.ranking);

                // Both grids are laid out after all cards are placed.
                cardInfoGrid.Reposition();
                supplyCardInfoGrid.Reposition();
            }
        }

        parent = _parent;
    }

    /// <summary>
    /// Left empty, so kill and tower labels and the dead and select markers are not updated.
    /// </summary>
    public override void UpdateUI()
    {

    }

    public override void PlayModeSlideTween(bool forward)
    {
        tweenPos.from = new Vector3(orgPos.x, orgPos.y, orgPos.z);
        // Slides 980 units instead of the base 950. Delays follow the same slot rule.
        tweenPos.to = new Vector3(orgPos.x + 980.0f, orgPos.y, orgPos.z);

        if (forward)
        {
            tweenPos.delay = 0.05f * (4 - slotIndex);
            tweenPos.PlayForward();
            backTweener.PlayForward();
        }
        else
        {
            tweenPos.delay = 0.05f * (slotIndex);
            tweenPos.PlayReverse();
            backTweener.PlayReverse();
        }
    }

}
