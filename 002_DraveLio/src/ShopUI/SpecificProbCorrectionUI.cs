/*
 * Shows the card pack image for a probability-up event product and cycles through the event's
 * featured cards. UpdateUI resets the pack image, reloads it from the pack property, then looks up
 * the chart that applies now. If that chart exists, a coroutine shows each listed card for two
 * seconds and wraps back to the first card for as long as it keeps running.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

namespace ShopUI
{
	/// <summary>
	/// 확률 업 이벤트를 위한 카드 팩 UI.
	/// </summary>
	public class SpecificProbCorrectionUI : MonoBehaviour
	{
		[SerializeField]
		PackImgSetting cardPack;

		[SerializeField]
		public UISprite cardIcon;
		[SerializeField]
		public UISprite cardGrade;
		[SerializeField]
		public GameObject cardLeaderToggle;

		[SerializeField]
		UISprite factionSprite;

		public void UpdateUI(IProductData _data)
		{
			// Hides and clears the pack image before SetCardPack shows it again with the new
			// pack's resource and effect.
			cardPack.gameObject.SetActive(false);
			cardPack.Set(string.Empty, string.Empty);
			SetCardPack(_data.ProductValue);

			//이벤트 카드 리스트에서 일정 간격으로 카드를 변경시키자.
			SpecificCorrectionChart chartInfo = CardPackProbUpPopup.GetNowTimeCorrectionInfo(_data.ProductValue);
			if (chartInfo.chartInfo != null)
				StartCoroutine(RotateCardAsync(chartInfo.chartInfo.cards));
		}

		public void SetCardPack(int productValue)
		{
			PackProperty pack = GameBridge.GetPack(productValue, true);
			cardPack.gameObject.SetActive(true);
			cardPack.Set(pack.RESOURCE, pack.EFFECT);
		}

		public void ShowCardPack(bool isShow)
		{
			cardPack.gameObject.SetActive(isShow);
		}

		IEnumerator RotateCardAsync(int[] _cardIDs)
		{
			// An empty card list stops the coroutine at once, so the card area keeps whatever it
			// showed before.
			if (_cardIDs.Length == 0)
				yield break;

			int index = 0;
			float waitTime = 2.0f;
			while (index <= _cardIDs.Length)
			{
				// Wraps back to the first card after the last one, so the loop condition never
				// ends the cycling.
				if (index == _cardIDs.Length)
					index = 0;

				int cardID = _cardIDs[index];
				UpdateCardUI(cardID);

				yield return new WaitForSeconds(waitTime);

				index++;
			}

			yield break;
		}

		void UpdateCardUI(int cardID)
		{
			CardProperty card = GameBridge.GetCardProperty(cardID);
			// Fills in the card's portrait, grade sprite and era sprite, and shows the leader
			// frame only when the card's IsFrame is set.
			StringTable.GetPortraitA(cardIcon, cardID, (int)card.TYPE);
			StringTable.GetGradeSprite(cardGrade, (int)card.GRADE);
			cardLeaderToggle.SetActive(card.IsFrame);

			factionSprite.spriteName = StringTable.GetEraSprite2(card.ERA.Value);
		}
	}
}
