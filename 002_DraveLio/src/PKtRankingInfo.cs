/// <summary>
/// Pairs a ranking position with the user number usn.
/// </summary>
public class PKtRankingInfo
{
    public long usn;
    public int ranking;
}
