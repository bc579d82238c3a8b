public static class LLAE_PROTODEF
{
    /// <summary>
    /// Update kinds the client sends through GameBridge.UpdateEntity beside EntityUpdateStateType.
    /// </summary>
    public static class LLAE_ENTITY_TYPE
    {
        public const int EntityFake = 102;
    }
}
