/*
 * Guide step that advances its popup as soon as it runs. The class also holds coroutines that walk
 * the unlockable decks, fill each one through the deck edit scene, and send every fully filled
 * list to the server one at a time.
 */
using TordeVia;
using System.Collections;
using UnityEngine;

namespace MenuGuideUI
{
	/// <summary>
	/// 카드슬롯 개방에 따른 모든 덱에 카드 자동배치
	/// </summary>
	public class AutoPlacementCardAll : BaseAction
	{
		[SerializeField]
		private MenuGuidePopup popup;

		[SerializeField]
		private Page failCase;

		public override Coroutine DoAction()
		{
			popup.MoveToNext();

			return null;
		}

		IEnumerator CheckUnlockableDeckId()
		{
			DeckEdit _scene = MainSystem.ui.Get<DeckEdit>();
			if(_scene == null)
			{
				popup.MoveToNext();
				yield break;
			}

			// Repeats until GetUnlockableDeckId yields an id with no deck info; a list that still
			// has a 0 slot is not sent.
			while(true)
			{
				int _unlockAble = MainSystem.user.MenuGuide.GetUnlockableDeckId();
				DeckInfo _info = MainSystem.user.GetDeckInfo(_unlockAble);

				// 해금 가능한 덱이 없을 경우
				if(_info == null)
				{
					break;
				}

				int[] _cardList = _scene.MakeAndFillDeckList(_info);
				bool _isFill = false;

				for(int i = 0; i < _cardList.Length; ++i)
				{
					if(_cardList[i] == 0)
					{
						_isFill = true;
						break;
					}
				}

				if(!_isFill)
				{
					SWCoroutine _coroutine = MainSystem.RunSystemCoroutine(AutoPlacementCardProc(_unlockAble, _info.LeaderCardID, _cardList));
					// Waits for the system coroutine to finish, so requests go out one after
					// another.
					while(_coroutine != null && !_coroutine.IsDone)
					{
						yield return null;
					}
				}
			}
			popup.MoveToNext();
		}

		IEnumerator AutoPlacementCardProc(int _deckId, int _leaderId, int[] _cardList)
		{
			bool isResponse = false;
			WWWHelper.UpdateDeckList(_deckId, _cardList, (WWWResponse.UpdateDeck _response) =>
			{
				// Set before the result is checked, so the wait below ends on success and on
				// failure alike.
				isResponse = true;
				if(WWWError.IsSuccess(_response))
				{
					DeckInfo _deckInfo = MainSystem.user.GetDeckInfo(_deckId);
					if(_deckInfo != null)
					{
						_deckInfo.UpdateDeckList(_cardList);
					}
					return true;
				}
				else if(_response.resultCode == -1)
				{
					MainSystem.ui.main.Popup.CreateErrorPopup( _response, null, null );
					return true;
				}

				return false;
			});
			while(!isResponse)
			{
				yield return null;
			}
		}
	}
}
