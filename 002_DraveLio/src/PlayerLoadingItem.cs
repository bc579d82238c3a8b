/*
 * Fills one player's entry on a loading screen from a MatchUserData: ranking, nickname, clan,
 * ladder tier, and leader portrait with its faction sprite. Modes that report IsNoLeader hide the
 * tier group and show a simple team-based portrait instead of the leader card.
 */
using UnityEngine;
using UnityEngine.Serialization;
using IEnumerator = System.Collections.IEnumerator;

public class PlayerLoadingItem : MonoBehaviour
{
    [SerializeField, Header("그룸")]
	UITable infoTable;
    [SerializeField] GameObject TierGroup = null;

	[SerializeField, Header("랭크")]
	TopRankingUI topRanking;

	[SerializeField, Header("닉네임")]
	UILabel nickNameLabel;

	[SerializeField, Header("클랜")]
	UILabel clanName;

	[SerializeField, Header("티어")]
	UISprite tireIcon;
	[SerializeField]
	UISprite tireGrade;

	[SerializeField, Header("리더")]
	FoilCardItem			leaderPortraitSprite;
    [SerializeField] UISprite leaderPortraitSimple = null;
    [SerializeField, FormerlySerializedAs("readerFactionSprite")]
	UISprite				leaderFactionSprite;
    

	public void Awake()
    {
		// Clears the labels so that prefab placeholder text is not shown before UpdateUI runs.
		nickNameLabel.text = string.Empty;
		clanName.text = string.Empty;
    }

	public void UpdateUI( MatchUserData _data, TeamType _mainTeamType )
	{
		topRanking.UpdateUI( _data.ranking );

		nickNameLabel.text = _data.nickname;

        string _clan = _data.clanName;
        // A null or empty clan name falls back to the CLAN_NOT string.
        if (null != _clan && _clan.Length > 0)
        {
            clanName.text = _clan;
        }
        else
        {
            clanName.text = StringTable.Get( "CLAN_NOT" );
        }

        if (MainSystem.level.mode.IsNoLeader())
        {            
            TierGroup.SetActive(false);
        }
        else
        {
            TierGroup.SetActive(true);

            // An observer reads the mode of the watched game; other players read the local level
            // mode.
            bool isLadder = BattleEnumExtension.IsLadderMode((BattleEnum)(!MainSystem.IsObserver ? (int)MainSystem.level.mode : MainSystem.observerInfo.targetGameInfo.mode));
            tireIcon.gameObject.SetActive(isLadder);
            tireGrade.gameObject.SetActive(isLadder);
            if (isLadder)
            {
                int tierCode = _data.tierCode;
                // tierCode packs tier and grade in decimal: for example, 305 gives tier 3 and
                // grade 5.
                tireIcon.spriteName = StringTable.GetTierSprite(tierCode / 100);
                tireGrade.spriteName = StringTable.GetTierGradeSprite(tierCode / 100, tierCode % 100);
            }
            else
            {
                // With the tier sprites hidden, the parent table is asked to lay out again so that
                // the remaining items close the gap.
                var table = tireIcon.GetComponentInParent<UITable>();
                if (null != table)
                {
                    table.repositionNow = true;
                }
            }
        }
        int cardId = _data.cardId;
		CardProperty cardProp = GameBridge.GetCardProperty( cardId );
		// An unknown card id hides all three leader visuals and returns before
		// infoTable.Reposition.
		if ( null == cardProp )
		{
			if ( leaderPortraitSprite )     leaderPortraitSprite.gameObject.SetActive( false );
			if ( leaderPortraitSimple )     leaderPortraitSimple.gameObject.SetActive(false);
			if ( leaderFactionSprite )      leaderFactionSprite.gameObject.SetActive( false );
			return;
		}

        if (MainSystem.level.mode.IsNoLeader())
        {
            // Faction 1 picks 8002 and any other faction 8003, and a player on a different team
            // than _mainTeamType adds 2. For example, faction 1 on the other team gives 8004.
            int _id = (cardProp.FACTION.Value == 1) ? 8002 :8003;
            if (_data.team != _mainTeamType)
                _id += 2;
            leaderPortraitSprite.gameObject.SetActive(false);
            leaderPortraitSimple.gameObject.SetActive(true);
            StringTable.GetPortraitD(leaderPortraitSimple, _id);
        }
        else
        {
            leaderPortraitSprite.gameObject.SetActive(true);
            leaderPortraitSimple.gameObject.SetActive(false);
            leaderPortraitSprite.SetPortraitD2(cardId, _data.foilId);
        }

        if (MainSystem.level.mode.IsNoLeader())
        {
            // The Dark faction uses 7 and every other faction 8; leader modes use the card's ERA
            // instead.
            leaderFactionSprite.spriteName = StringTable.GetEraSprite2((cardProp.FACTION.Value == TeamType.Dark.ToInt()) ? 7 : 8);
        }
        else
        {
            leaderFactionSprite.spriteName = StringTable.GetEraSprite2(cardProp.ERA);
        }

        infoTable.Reposition();
	}
}
