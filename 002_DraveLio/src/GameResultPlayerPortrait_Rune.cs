/*
 * Fills a result portrait for the local user after a rune dungeon run, marked as a
 * capture-area-only layout. Every value comes from the user's own profile and card collection
 * rather than from match data. Success or fail is decided by comparing the card's FACTION with the
 * winning team's numeric value.
 */
using UnityEngine;

public class GameResultPlayerPortrait_Rune : MonoBehaviour
{
  [SerializeField]
  private UILabel[] nicknameLabel;
  [SerializeField]
  private FoilCardItem leaderFace;
  [SerializeField]
  private UILabel clanLabel;
  [SerializeField]
  private TopRankingUI topRanking;
  [SerializeField]
  private UISprite tireIcon;
  [SerializeField]
  private UISprite tireGrade;
  [SerializeField]
  private GameObject success;
  [SerializeField]
  private GameObject fail;
  [SerializeField]
  private UISprite faction;
  [SerializeField]
  private UILabel[] modeName;
  
  /// <summary>Capture 영역만 잡는 UI</summary>
  public void UpdateUI(CardProperty data, TeamType winnerTeam)
  {
    for (int i = 0; i < nicknameLabel.Length; i++)
    {
        nicknameLabel[i].text = MainSystem.user.Nick;
    }

    var prop = GameBridge.GetCardProperty(data.CARD_ID.Value);
    // The foil comes from the user's owned copy of the card.
    var card = MainSystem.user.GetCard(data.CARD_ID);;

    leaderFace.SetPortraitD2(data.CARD_ID, card.GetFoilId());
    clanLabel.text = !string.IsNullOrEmpty(MainSystem.user.ClanName) ? MainSystem.user.ClanName : StringTable.Get("CLAN_NOT");
    topRanking.UpdateUI(MainSystem.user.Ranking);
    // Tier is looked up per card faction and split the same way elsewhere: 1203 gives tier 12 and
    // grade 3.
    tireIcon.spriteName = StringTable.GetTierSprite(MainSystem.user.GetTier(data.FACTION) / 100);
    tireGrade.spriteName = StringTable.GetTierGradeSprite(MainSystem.user.GetTier(data.FACTION) / 100, MainSystem.user.GetTier(data.FACTION) % 100);
    faction.spriteName = StringTable.GetFactionSprite2((int)prop.ERA);
    // Exactly one of success or fail is active, and a failed run also greys the portrait.
    success.SetActive(data.FACTION == (int)winnerTeam);
    fail.SetActive(data.FACTION != (int)winnerTeam);
    leaderFace.SetGray(data.FACTION != (int)winnerTeam);

    for (int i = 0; i < modeName.Length; i++)
    {
      // Mode titles are set only when dungeon info exists. The string key ends with the dungeon
      // group id.
      if (MainSystem.user.runeDungeon.dungeonInfo != null)
      {
        modeName[i].text = StringTable.Get($"PVE_RUNE_ERA_TITLE_{MainSystem.user.runeDungeon.dungeonInfo.dungeon_group_id}");
      }
    }
  }
}
