using UnityEngine;

/// <summary>
/// The card mastery tab of the card command popup.
/// </summary>
public class CardMasterUI
{
    /// <summary>
    /// The mastery view of one card, instantiated once by CardCommandPopup and refreshed for the
    /// card shown.
    /// </summary>
    public class CardMasterPopup : MonoBehaviour
    {
        public int CardId { get; private set; }

        /// <summary>Shows the card's mastery; the client holds no mastery data beyond the card.</summary>
        public void UpdateUI(int cardId)
        {
            CardId = cardId;
        }

        /// <summary>
        /// Whether the back press was taken by the view; it opens nothing of its own, so the
        /// popup closes.
        /// </summary>
        public bool Exit()
        {
            return false;
        }
    }
}
