public partial class CardLockItem
{
    /// <summary>
    /// Tier steps as DeckEdit compares a card's UNLOCK_TIER with the player's tier.
    /// </summary>
    public enum Tier
    {
    }
}
