/// <summary>
/// Plain holder for kill, death, tower and nexus destruction counts.
/// </summary>
public class InGameScoreData
{
  public int KillCount { get; set; }

  public int DeathCount { get; set; }

  public int DestroyTower { get; set; }

  public int DestroyNexus { get; set; }
}
