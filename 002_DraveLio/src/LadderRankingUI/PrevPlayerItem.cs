/*
 * A plain ranking row of name, level and score. InitializeUI hides it and UpdateUI fills and shows
 * it. A click opens the player's info with the faction of their card, or 0 when the card is not
 * found.
 */
using UnityEngine;

namespace LadderRankingUI
{
	public class PrevPlayerItem : MonoBehaviour
	{
		[SerializeField] private UILabel	nameLabel;
		[SerializeField] private UILabel	levelLabel;
		[SerializeField] private UILabel	pointLabel;

		private WWWResponse.LadderRankingList.Player	ranking;

		public void InitializeUI()
		{
			gameObject.SetActive(false);
		}

		public void UpdateUI(WWWResponse.LadderRankingList.Player _ranking)
		{
			ranking = _ranking;

			nameLabel.text = ranking.Name;
			levelLabel.text = StringTable.GetLevel(ranking.lv);
			pointLabel.text = ranking.score.ToString();

			gameObject.SetActive(true);
		}

		private void OnClick()
		{
			CardProperty prop = GameBridge.GetCardProperty(ranking.card_id);
			AccountUI.PlayerInfoPopup.Show(ranking.Usn, prop != null ? (int)prop.FACTION : 0, false);
		}
	}
}
