/*
 * Shows one rank slot of a ranking result. When it has players it cycles through them once a
 * second; otherwise it shows a none message with the slot numbered _rank + 1. Clicking opens the
 * player info popup for the player currently shown.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LadderRankingUI
{
    public class ResultPlayerItem : MonoBehaviour
	{
        [SerializeField] GameObject enableToggle;
        [SerializeField] GameObject disableToggle;
        [SerializeField] UILabel disableLabel;

        [SerializeField] UILabel nameLabel;
        [SerializeField] UILabel pointLabel;
        [SerializeField] FoilCardItem foilCard;
        [SerializeField] UILabel clanLabel;

        List<WWWResponse.LadderRankingList.Player> dataList;
        WWWResponse.LadderRankingList.Player current;

        public void UpdateUI(int _rank, List<WWWResponse.LadderRankingList.Player> _dataList)
        {
            dataList = _dataList;

            if (dataList == null || dataList.Count <= 0)
            {
                enableToggle.SetActive(false);
                disableToggle.SetActive(true);
                disableLabel.text = string.Format(StringTable.Get("RANKING_NEWS_TOP3_NONE"), _rank + 1);
            }
            else
            {
                enableToggle.SetActive(true);
                disableToggle.SetActive(false);

                StartCoroutine(ChangePlayerAsync());
            }
        }

        void OnClick()
        {
            if (dataList != null && dataList.Count > 0)
            {
                // The faction passed to the info popup comes from the shown player's card, or 0
                // when the card is not found.
                CardProperty card = GameBridge.GetCardProperty(current.card_id);

                AccountUI.PlayerInfoPopup.Show(
                    current.Usn,
                    card != null ? (int)card.FACTION : 0,
                    true);
            }
        }

        IEnumerator ChangePlayerAsync()
        {
            // Loops with no end, wrapping by modulo, so three players show 0, 1, 2, 0 and so on;
            // it ends only when the coroutine is stopped or the object is deactivated.
            for (int i = 0; ; i = (i + 1) % dataList.Count)
            {
                current = dataList[i];
                nameLabel.text = current.Name;
                // Clan names arrive URL-encoded; an empty name shows the no-clan text.
                clanLabel.text = !string.IsNullOrEmpty(current.clan_name) ? WWWHelper.UrlDecode(current.clan_name) : StringTable.Get("CLAN_NOT");
                pointLabel.text = StringTable.GetNumber("G", current.score);

                foilCard.SetPortraitB(current.card_id, current.foil_id);
                foilCard.SetFrameEffectVisible(false);

                yield return new WaitForSeconds(1f);
            }
        }
    }
}
