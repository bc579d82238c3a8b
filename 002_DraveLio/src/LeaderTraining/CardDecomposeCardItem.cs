/*
 * Wraps one card view that is created on first request under a fixed parent and shows its name.
 * The static comparer orders entries by grade ascending, then by count descending, then by card
 * id. GetCardItem must run before UpdateUI or CompareTo, because both read the card view it
 * creates.
 */
using UnityEngine;

namespace LeaderTraining
{
    public class CardDecomposeCardItem : MonoBehaviour
    {
        [SerializeField]
        UILabel labelName;

        [SerializeField]
        Transform cardParent;

        [SerializeField]
        CardItem cardPrefab;

        CardItem cardItem;

        public void UpdateUI()
        {
            labelName.text = StringTable.GetCardName(cardItem.CardId);
        }

        // 카드 아이템을 Lazy하게 생성하고 반환합니다.
        public CardItem GetCardItem()
        {
            if (cardItem == null)
            {
                cardItem = ResourceManager.Instantiate(cardPrefab);
                cardItem.transform.parent = cardParent;
                cardItem.transform.localPosition = Vector3.zero;
                cardItem.transform.localScale = Vector3.one;
            }
            return cardItem;
        }

        public void OnDestroy()
        {
        }

        public static int CompareTo(CardDecomposeCardItem left, CardDecomposeCardItem right)
        {
            int compare = left.cardItem.Grade.CompareTo(right.cardItem.Grade);
            if (compare == 0)
            {
                // Multiplying by -1 reverses the count order. At equal grade, counts 5 and 3 give
                // 5.CompareTo(3) = 1, which becomes -1, so the entry with 5 copies sorts first.
                compare = left.cardItem.Count.CompareTo(right.cardItem.Count) * -1;
            }
            if (compare == 0)
            {
                compare = left.cardItem.CardId.CompareTo(right.cardItem.CardId);
            }
            return compare;
        }
    }
}
