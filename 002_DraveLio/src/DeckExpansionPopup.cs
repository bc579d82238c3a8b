/*
 * Prices and buys one extra deck slot for a faction. UpdateUI must run first: it counts the user's
 * decks led by that faction, derives the next slot and deck ID, and fills the price UI from
 * GameBridge data. The expand button checks affordability with IsPurchasable and hands it
 * RequestDeckExpansion. That method sends the request and closes the popup; on a successful
 * response it reloads balances and decks, selects the new deck and refreshes whichever screen is
 * current, deck editor or lobby.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using TordeVia;

public class DeckExpansionPopup : BasePopup
{
    [SerializeField] UILabel expansionDesc;
    [SerializeField] UILabel expansionPriceText;
    [SerializeField] UISprite expansionPriceIcon;
    [SerializeField] GameObject expansionEffect;

    /// <summary>
    /// Stays null until UpdateUI finds data for the slot; while null the button click does nothing.
    /// </summary>
    DeckExpansionData expansionData = null;
    DeckItem expansionItem;
    int expansionSlotID;
    int expansionDeckID;

    // Implementation ----------------------------------- 

    public void UpdateUI(DeckItem itme)
    {
        int idx = 0;
        expansionItem = itme;

        List<int> idList = MainSystem.user.DeckIdList;

        int idLength = idList.Count;
        for (int i = 0; i < idLength; i++)
        {
            DeckInfo info = MainSystem.user.GetDeckInfo(idList[i]);

            if (info != null && (int)info.LeaderCardProp.FACTION == itme.FactionId)
            {
                ++idx;
            }
        }

        // The slot is one past the count of decks whose leader faction matches. Two matching Light
        // decks give slot 3 and deck ID 200 + 3 = 203; any other faction uses the 100 base, giving
        // 103.
        expansionSlotID = idx + 1;
        expansionDeckID = itme.FactionId == (int)TeamType.Light ? 200 : 100;
        expansionDeckID += expansionSlotID;

        expansionData = GameBridge.GetDeckExpansionData(expansionSlotID);

        if (expansionData != null)
        {
            expansionDesc.text = string.Format(StringTable.Get("DECK_EXPANSION_DESC"), itme.FactionName);

            expansionPriceIcon.spriteName = StringTable.GetPriceSprite((ProductPriceEnum)expansionData.PRICE_TYPE);
            expansionPriceText.text = StringTable.GetNumber("N0", expansionData.PRICE_VALUE);
        }
    }

    public void OnClickExpansionBtn()
    {
        if(expansionData != null)
        {
            MainSystem.user.IsPurchasable((ProductPriceEnum)expansionData.PRICE_TYPE, expansionData.PRICE_VALUE, RequestDeckExpansion);
        }
    }

    void RequestDeckExpansion()
    {
        WWWHelper.DeckExpansion(expansionDeckID, (WWWResponse.DeckExpansion _response) =>
        {
            if (WWWError.IsSuccess(_response))
            {
                // Logged before the balances below are overwritten, so it receives the cash value
                // held before this response is applied.
                NMLogSender.DeckExpansion(_response, MainSystem.user.Cash, expansionDeckID);

                // 재화 재등록 & 덱 리스트 재등록
                MainSystem.user.Gold = _response.balance_gold;
                MainSystem.user.Cash = _response.balance_cash;
                MainSystem.user.Mileage = _response.balance_mileage;
                MainSystem.user.InitDeckList(_response.deck_list);

                // 보여지는 덱 ID 값 바로 변경
                MainSystem.user.CurrentDeckId = expansionDeckID;

                // 확장한 덱으로 보여지는 카드 덱 재등록 밑 UI 업데이트
                var deckEdit = MainSystem.ui.current as DeckEdit;

                if (deckEdit != null)
                {
                    deckEdit.UpdatePresetUI();
                    deckEdit.UpdateUI(false, false);

                    ResourceManager.Instantiate(expansionEffect, expansionItem.transform);
                }
                else
                {
                    var lobby = MainSystem.ui.current as Lobby;

                    if (lobby != null)
                        lobby.UpdateDeckUI();
                }

                MainSystem.ui.main.Popup.CreateToastEx(StringTable.Get("DECK_EXPANSION_COMPLETE")).SetEnableRewardIcon(false);
                return true;
            }
            return false;
        });

        // Close runs right after the request is sent, not inside the response handler.
        Close();
    }
}
