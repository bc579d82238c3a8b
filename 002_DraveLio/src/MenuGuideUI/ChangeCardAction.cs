using TordeVia;
using System.Collections;
using UnityEngine;

namespace MenuGuideUI
{
	/// <summary>
	/// Guide step that makes the player drag a given card into the current deck. It returns its
	/// coroutine so the caller can wait. While it runs, it lowers the scene's drag threshold and
	/// forwards the listener's press and drag to the real card item. Once the deck holds that card
	/// id, it restores the threshold and listeners and advances the popup.
	/// </summary>
	public class ChangeCardAction : BaseAction
	{
		[SerializeField]
		private MenuGuidePopup popup;

		[SerializeField]
		private BoxCollider2D fallbackCollider;

		[SerializeField]
		private UIEventListener listener;

		// 카드
		private CardItem card;

		public override Coroutine DoAction()
		{
			return StartCoroutine(ChangeAsync());
		}

		private IEnumerator ChangeAsync()
		{
			int _cardId = MainSystem.user.MenuGuide.GetCardChangeFromCardId();
			DeckEdit _scene = MainSystem.ui.Get<DeckEdit>();
			// Without the scene or an owned card, the popup advances at once.
			if(_scene != null && MainSystem.user.GetCard(_cardId) != null)
			{
				float _thresholdRatio = _scene.DragThreshold_Ratio;
				
				_scene.DragThreshold_Ratio = 0.01f;
				listener.onPress += OnPress;
				listener.onDrag += OnDrag;
				
				DeckInfo _info = MainSystem.user.GetCurrentDeckData();
				// Checked every frame against the DeckInfo fetched once above.
				while(!IsDeckContains(_info, _cardId))
				{
					yield return null;	
				}

				listener.onPress -= OnPress;
				listener.onDrag -= OnDrag;
				_scene.DragThreshold_Ratio = _thresholdRatio;

				fallbackCollider.enabled = true;
			}
			popup.MoveToNext();
		}

		/// <summary>
		/// 덱 내에 포함되어있는지 확인
		/// </summary>
		/// <param name="_info"> 덱 정보 </param>
		/// <param name="_cardId"> 카드 코드 </param>
		/// <returns> 성공 </returns>
		private bool IsDeckContains(DeckInfo _info, int _cardId)
		{
			for(int i = 0; i < _info.Count; ++i)
			{
				if(_info[i].CardId == _cardId)
				{
					return true;
				}
			}
			return false;
		}

		private void OnPress(GameObject _object, bool _isPressed)
		{
			int _id = MainSystem.user.MenuGuide.GetCardChangeFromCardId();

			DeckEdit _scene = MainSystem.ui.Get<DeckEdit>();
			// Looked up on each press and cached, so OnDrag forwards to the same item.
			card = _scene.FindCard(_id);

			if(card != null)
			{
				card.OnPress(_isPressed);
			}

			// The fallback collider is off while the card is held and back on at release.
			fallbackCollider.enabled = !_isPressed;
		}

		private void OnDrag(GameObject _object, Vector2 _delta)
		{
			if(card != null)
			{
				card.OnDrag(_delta);
			}
		}
	}
}
