/*
 * Versus loading screen. When enabled, it picks the reference user: the replay focus user, the
 * local user, or the observed target. Every matched player card goes to the left grid when it
 * shares that user's team, and to the right grid otherwise. It then sets the mode title and plays
 * the versus sound.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class VersusMatching : MonoBehaviour
{
    [SerializeField]
    private PlayerLoadingItem playerInfoPrefabL;
    [SerializeField]
    private PlayerLoadingItem playerInfoPrefabR;
    [SerializeField]
    private UIGrid myTeamRoot;
    [SerializeField]
    private UIGrid enemyTeamRoot;
    [SerializeField]
    private UILabel titleLabel;
    [SerializeField]
    private AudioClip sfxVersus;

    TeamType mainTeamType = TeamType.Unknown;

    void OnEnable()
    {
        // With no matched users nothing is set up, not even the title or the sound.
        if (0 == MainSystem.matchUserList.Count)
            return;
        long usn = Replay.IsEnableMatchUI ? MainSystem.FocusUsn : MainSystem.level.mode != BattleEnum.Observer ? MainSystem.usn : MainSystem.observerInfo.joinRoomTargetUsn;

        MatchUserData? userData;
        // If the user is not found, mainTeamType keeps its current value (Unknown at first). Cards
        // are then split against that value.
        if (MainSystem.GetMatchUserData(usn, out userData))
            mainTeamType = userData.Value.team;

        SetPlayerCard();

        // Repositioning runs after all cards are parented, so each grid lays them all out
        // together.
        myTeamRoot.Reposition();
        enemyTeamRoot.Reposition();

        int mode = (int)MainSystem.level.mode;
        // Observers use the watched game's mode, so the title key MODE_TITLE_n matches that game.
        if (MainSystem.IsObserver && MainSystem.observerInfo.targetGameInfo != null)
            mode = MainSystem.observerInfo.targetGameInfo.mode;
        titleLabel.text = StringTable.Get(string.Format("MODE_TITLE_{0}", mode));
        AudioManager.PlaySFX2D(sfxVersus);
    }

    void SetPlayerCard()
    {
        List<MatchUserData> team = MainSystem.matchUserList;
        for (int i = 0; i < team.Count; i++)
        {
            PlayerLoadingItem item = null;
            // The comparison uses the team resolved in OnEnable, so SetPlayerCard must run after
            // it.
            if (mainTeamType == team[i].team)
            {
                item = ResourceManager.Instantiate(playerInfoPrefabL);
                item.transform.localPosition = Vector3.zero;
                item.gameObject.SetParent(myTeamRoot.transform);
            }
            else
            {
                item = ResourceManager.Instantiate(playerInfoPrefabR);
                item.transform.localPosition = Vector3.zero;
                    item.gameObject.SetParent(enemyTeamRoot.transform);
            }

            item.UpdateUI(team[i], mainTeamType);
        }
    }
}
