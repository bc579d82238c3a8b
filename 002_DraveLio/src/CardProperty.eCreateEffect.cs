public partial class CardProperty
{
    /// <summary>
    /// Values of CREATE_EFFECT, how a card's unit enters the field.
    /// </summary>
    public enum eCreateEffect
    {
        ThrowType = 1,
    }
}
