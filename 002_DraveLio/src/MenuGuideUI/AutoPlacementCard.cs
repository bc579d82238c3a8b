/*
 * Guide step that fills the card slots of every deck whose leader shares the current deck's
 * faction. It builds the filled lists locally through the deck edit scene and sends them to the
 * server in one open-slot request. On success it writes them into each DeckInfo and advances the
 * popup. Without the scene, or with no deck to fill, it jumps to the failCase page.
 */
using TordeVia;
using System.Collections.Generic;
using UnityEngine;

namespace MenuGuideUI
{
	public class AutoPlacementCard : BaseAction
	{
		[SerializeField]
		private MenuGuidePopup popup;

		[SerializeField]
		private Page failCase;

		/// <summary>
		/// Returns true as soon as any slot holds 0, so [3, 0, 5] gives true and [3, 4, 5] gives
		/// false; an empty array gives false.
		/// </summary>
		private bool CheckFillList(int[] _cardList)
		{
			bool _isFill = false;
			for(int i = 0; i < _cardList.Length; ++i)
			{
				if(_cardList[i] == 0)
				{
					_isFill = true;
					break;
				}
			}
			return _isFill;
		}

		/// <summary>
		/// 각 덱의 sloat 정보를 리턴한다.
		/// [Key = deck id, Value = cardId List]
		/// </summary>
		private ListMap<int, int[]> GetCardList(int _faction)
		{
			// Stays null when no deck edit scene is open, and DoAction treats that as a failure.
			ListMap<int, int[]> _fillCardList = null;

			DeckEdit _deckEditScene = MainSystem.ui.Get<DeckEdit>();
			if(_deckEditScene != null)
			{
				_fillCardList = new ListMap<int, int[]>();

				List<int> _containDeckIdList = MainSystem.user.DeckIdList;
				int[] _cardList = null;
				DeckInfo _deckInfo = null;

				for(int deckIdListInx = 0; deckIdListInx < _containDeckIdList.Count; ++deckIdListInx)
				{
					_deckInfo = MainSystem.user.GetDeckInfo(_containDeckIdList[deckIdListInx]);
					if(_deckInfo.LeaderCardProp.FACTION == _faction)
					{
						_cardList = _deckEditScene.MakeAndFillDeckList(_deckInfo);

						// Only lists with no zero slot are kept, keyed by deck id.
						if(!CheckFillList(_cardList))
						{
							_fillCardList.Add(_containDeckIdList[deckIdListInx], _cardList);
						}
					}
				}
			}
			return _fillCardList;
		}

		public override Coroutine DoAction()
		{
			DeckEdit _scene = MainSystem.ui.Get< DeckEdit >();
            if(_scene != null)
            {
				ListMap<int, int[]> _dicDeckFillData;
				int _nDeckId = MainSystem.user.CurrentDeckId;
				var _currLeaderProp = MainSystem.user.GetDeckInfo(_nDeckId).LeaderCardProp;
				_dicDeckFillData = GetCardList(_currLeaderProp.FACTION);

				if(_dicDeckFillData == null || _dicDeckFillData.Count <= 0)
				{
					popup.MoveToNext(failCase);
					return null;
				}

				WWWHelper.OpenCardSlot(_currLeaderProp.FACTION, _dicDeckFillData, (WWWResponse.OpenCardSlot _response) =>
				{
					// Local decks change only after the server confirms; on failure the callback
					// returns false and the popup is not advanced.
					if(WWWError.IsSuccess(_response))
					{
						for(int dicInx = 0; dicInx < _dicDeckFillData.Count; ++dicInx)
						{
							int _deckId = _dicDeckFillData.GetKeyAt(dicInx);
							int[] _cardList = _dicDeckFillData.GetAt(dicInx);

							DeckInfo _deckInfo = MainSystem.user.GetDeckInfo(_deckId);

							if(_deckInfo != null)
							{
								_deckInfo.UpdateDeckList(_cardList);
							}
						}
						popup.MoveToNext();
						return true;
					}
					return false;
				});
            }
			else
			{
				popup.MoveToNext(failCase);
			}
			return null;
        }
	}
}
