/*
 * Guide step that sets up a drag hint between two cards in the deck edit scene. It centres the
 * from and to markers on the two cards, passes their local positions to the hand tween, and spawns
 * a copy of the from card under cardParent. A missing scene, owned card or card item ends it
 * early.
 */
using UnityEngine;

namespace MenuGuideUI
{
	public class CardChangeGuideAction : BaseAction
	{
		[SerializeField]
		private CardItem cardPrefab;

		[SerializeField]
		private Transform cardParent;

		[SerializeField]
		private Transform from;

		[SerializeField]
		private Transform to;

		[SerializeField]
		private TweenPosition handTween;

		public override Coroutine DoAction()
		{
			DeckEdit _deckScene = MainSystem.ui.Get<DeckEdit>();
			if(_deckScene == null)
			{
				return null;
			}

			int _fromId = MainSystem.user.MenuGuide.GetCardChangeFromCardId();
			if(MainSystem.user.GetCard(_fromId) == null)
			{
				return null;
			}

			CardItem _fromCard = _deckScene.FindCard(_fromId);
			if(_fromCard == null)
			{
				return null;
			}

			// from 이동 시킨다.
			Bounds _fromBounds = NGUIMath.CalculateAbsoluteWidgetBounds(_fromCard.transform);
			// Set before the to card is checked, so this marker may already have moved when the
			// method returns early below.
			from.position = _fromBounds.center;

			int _toId = MainSystem.user.MenuGuide.GetCardChangeToCardId();
			CardItem _toCard = _deckScene.FindCard(_toId);
			if(_toCard == null)
			{
				return null;
			}

			// to 이동 시킨다.
			Bounds _toBounds = NGUIMath.CalculateAbsoluteWidgetBounds(_toCard.transform);
			to.position = _toBounds.center;

			// 위치 대입
			handTween.from = from.localPosition;
			handTween.to = to.localPosition;

			// 드래그 시킬 카드 생성
			CardItem _dragCard = ResourceManager.Instantiate<CardItem>(cardPrefab);
			_dragCard.transform.parent = cardParent;
			_dragCard.transform.localScale = Vector3.one;
			_dragCard.transform.localPosition = Vector3.zero;
			_dragCard.UpdateUI(_fromId);

			return null;
		}
	}
}
