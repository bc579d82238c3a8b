public static class SkillEffect
{
    /// <summary>
    /// A skill effect's Mass: Normal uses the base effect, and each value above it picks the next
    /// derivative effect (FX.GetDerivativeEffect).
    /// </summary>
    public enum MASS_TYPE
    {
        Normal = 1,
    }
}
