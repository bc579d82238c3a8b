public static class EquipmentSlot
{
    /// <summary>
    /// Item types for RuneItem.UpdateUI, which draws only its rune item type.
    /// </summary>
    public static class Type
    {
        public const int None = 0;
    }
}
