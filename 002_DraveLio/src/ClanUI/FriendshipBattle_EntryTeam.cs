/*
 * Lays out one side's participants across a fixed set of portrait slots and shows that side's
 * score and result once the battle has ended. Both UpdateUI overloads store the battle info and
 * then call SetPortrait and SetTeamState, which both read Info and return early while it is null.
 * Team membership is decided by comparing each participant's team field with this component's
 * TeamType cast to int.
 */
using UnityEngine;

namespace ClanUI
{
    public class FriendshipBattle_EntryTeam : MonoBehaviour
    {
        public TeamType team;

        public FriendshipBattle_EntryPortrait[] portraits;

        public ClanBattleInfo Info = null;

        public UILabel teamScore;
        public UILabel gameResult;
        public Color[] gameResultColor;


        public void UpdateUI( ClanBattleInfo battleInfo )
        {
            Info = battleInfo;
            SetPortrait();
            SetTeamState();
        }

        /// <summary>
        /// Unlike the one-argument overload, a null battle leaves the team and the shown state
        /// untouched.
        /// </summary>
        public void UpdateUI(ClanBattleInfo battleInfo, TeamType team)
        {
            if (battleInfo != null)
            {
                this.team = team;

                Info = battleInfo;
                SetPortrait();
                SetTeamState();
            }
        }

        public void SetTeamState()
        {
            if (Info == null)
            {
                return;
            }

            // Stays Neutral unless GetTeamScore overwrites it through a participant of this team.
            int winFaction = TeamType.Neutral.ToInt();
            string score = string.Empty;
            string status = string.Empty;
            Color statusColor = Color.white;

            // Before the battle ends, the score and result labels are set to empty text and white.
            if (Info.status == eBattleStatus.BatttleEnd)
            {
                int teamScore = 0;
                int oppTeamScore = 0;

                // For a team that is neither Dark nor Light, both scores start at zero.
                if( team == TeamType.Dark )
                {
                    teamScore = Info.darkScore;
                    oppTeamScore = Info.lightScore;
                }
                else if( team == TeamType.Light )
                {
                    teamScore = Info.lightScore;
                    oppTeamScore = Info.darkScore;
                }

                if( this.Info.detail != null )
                {
                    long usn = 0;
                    // The first non-empty participant on this team is the key used to look up the
                    // detailed scores.
                    for (int i = 0; i < Info.participants.Count; ++i)
                    {
                        ClanBattleInfo.EntryUser user = Info.participants[i];
                        if (user.usn != 0 && user.team == (int)team)
                        {
                            usn = user.usn;
                            break;
                        }
                    }

                    if( usn != 0 )
                        Info.detail.GetTeamScore(usn, ref winFaction, ref teamScore, ref oppTeamScore);
                }

                // The shown score is capped, e.g. a score of 6 is shown as "4".
                score = Mathf.Min( teamScore, 4 ).ToString();

                // With no detail, equal summary scores count as a draw.
                if( Info.detail == null ? teamScore == oppTeamScore : Info.detail.win_faction == TeamType.Neutral.ToInt() )
                {
                    status = StringTable.Get( "RESULT_DRAW" );
                    // gameResultColor is read at index 0 for victory, 1 for draw and 2 for defeat,
                    // so it needs at least three entries.
                    statusColor = gameResultColor[1];
                }
                else if( Info.detail != null && Info.detail.win_faction == winFaction )
                {
                    // Victory requires detail whose win_faction matches this team's faction;
                    // without detail, unequal scores reach the defeat branch.
                    status = StringTable.Get("RESULT_VICTORY");
                    statusColor = gameResultColor[0];
                }
                else
                {
                    status = StringTable.Get("RESULT_DEFEAT");
                    statusColor = gameResultColor[2];
                }
            }

            if (this.teamScore != null)
            {
                this.teamScore.text = score;
            }

            if (gameResult != null)
            {
                gameResult.text = status;
                gameResult.color = statusColor;
            }
        }

        public void SetPortrait()
        {
            if( Info == null )
                return;

            // ① 팀에 맞는 유저 프로필 업데이트
            int updateIndex = 0;
            for (int i = 0; i < Info.participants.Count; i++)
            {
                // Participants past the number of slots are not shown.
                if( updateIndex >= portraits.Length )
                    break;

                ClanBattleInfo.EntryUser user = Info.participants[i];
                if ( user.usn != 0 && user.team == (int)team)
                {
                    portraits[updateIndex].UpdateUI( user, Info);
                    updateIndex++;
                }
            }

            // ② 비어있는 인덱스 초기화
            for (int i = updateIndex; i < portraits.Length; ++i)
            {
                // For example, two members and four slots clear slots 2 and 3.
                portraits[i].Disable(this.Info);
            }
        }

        public void SetActive(bool active)
        {
            this.gameObject.SetActive(active);
        }
    }
}
