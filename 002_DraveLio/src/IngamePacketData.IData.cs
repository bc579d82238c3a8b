public partial class IngamePacketData
{
    /// <summary>
    /// Empty marker interface nested in IngamePacketData; it declares no members.
    /// </summary>
    public interface IData
    {
    }
}
