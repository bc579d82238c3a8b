/*
 * Fills one entry slot of a team with a participant's name, level, tier sprites, rank and card
 * portrait, or clears it when the slot is empty. UpdateUI treats a usn of zero as an empty slot
 * and hands off to Disable, which chooses between showing the join button and a waiting message.
 * Both paths switch the tier sprites and the table on or off, so a reused slot moves cleanly
 * between the filled and empty states.
 */
using UnityEngine;

namespace ClanUI
{
    public class FriendshipBattle_EntryPortrait : MonoBehaviour
    {
        public UISprite portrait;
        public FoilCardItem foilCard;
        public UILabel nickName;
        public UILabel level;
        public UISprite tier;
        public UISprite tierGrade;

        /// <summary>
        /// The participant last shown; Disable leaves it unchanged.
        /// </summary>
        public ClanBattleInfo.EntryUser info;

        public TopRankingUI topRank;
        public GameObject joinBtn;
        public UITable table;

        public void UpdateUI(ClanBattleInfo.EntryUser user, ClanBattleInfo battleInfo)
        {
            if( user.usn == 0 )
            {
                Disable(battleInfo);
                return;
            }

            tier.gameObject.SetActive(true);
            tierGrade.gameObject.SetActive(true);

            info = user;

            nickName.text = Util.NickName.WithoutGuestWord( WWWHelper.UrlDecode(info.nick) );
            level.text = string.Format( "Lv.{0}", info.level.ToString() );

            tier.spriteName = info.GetTierSprite();
            tierGrade.spriteName = info.GetTierGradeSprite();

            if( topRank != null )
            {
                topRank.UpdateUI(info.ladder_rank);
            }

            table.gameObject.SetActive(true);
            table.Reposition();

            if( joinBtn != null )
                joinBtn.SetActive(false);

            // The leader id is integer-divided by 100 before use, e.g. 12345 becomes 123.
            foilCard.SetPortraitC(info.leaderId / 100, info.foilId);
            foilCard.SetFrameEffectVisible(false);
        }

        public void Disable(ClanBattleInfo battleInfo)
        {
            Util.SetSpriteName(portrait, "Select");
            foilCard.SetActive( false );
            level.text = string.Empty;

            tier.gameObject.SetActive(false);
            tierGrade.gameObject.SetActive(false);

            // The join button is shown only when it exists, the local user is neither waiting for
            // nor inside a friendship battle, and the battle is not full; every other case shows
            // the waiting text instead.
            if ( joinBtn == null ||
                MainSystem.user.CheckWaitFriendshipBattle(battleInfo) ||
                MainSystem.user.EnterFriendshipBattle ||
                battleInfo.IsFull() )
            {
                if( joinBtn != null )
                    joinBtn.SetActive(false);

                nickName.text = StringTable.Get("CLAN_MSG_CHAT_BATTLE_WAIT");
                // topRank is optional here, as in UpdateUI.
                if( topRank != null )
                    topRank.gameObject.SetActive(false);
                table.gameObject.SetActive(true);
                table.Reposition();
            }
            else
            {
                joinBtn.SetActive(true);
                table.gameObject.SetActive(false);
            }
        }
    }
}
