/*
 * Fills one player's slot on the in-game result screen and reacts to later events for that player.
 * initData must run first: it stores the PlayerData and sets the portrait, faction, nickname,
 * clan, tier icons and top-ranking badge. OnPlayTween, PlayerUSN, SetEmoticonTo and OnClickLikeBtn
 * all read that stored data. OnPlayTween runs after setup and shows the win/lose/draw marker, plus
 * ladder points when the slot belongs to the local user. InitTopRank chooses how the ranking badge
 * appears for the current battle mode, and InitAppearTopRankEffect chooses the up/down arrow for
 * the local user in 1vs1.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class GameResultPlayerPortrait : MonoBehaviour
{
    /// <summary>
    /// Assigned only in initData and cleared in OnDestroy. Members that dereference it fail with a
    /// null reference if they are called before initData.
    /// </summary>
    private PlayerData data;
    /// <summary>
    /// Set through SetParentPopup. OnClick_ToolTip forwards only while this is non-null.
    /// </summary>
    private IngameResultPopup parentPopup = null;

    public FoilCardItem leaderFace;
    public UISprite leaderImg;
    public UISprite leaderImg_Gray;
    
    public UISprite faction;

    public TweenAlpha leaderFaceTweenAlpha;
    public GameObject emoticon;

    public UILabel clanLabel;
    public UILabel[] nicknameLabel;
    public UISprite chat_frame_sprite;
    public UILabel emoticonText;
    public UISprite emoticonSprite;
    const string cEmoticonName = "Chat_emoticon";

    public TopRankingUI topRanking;
    public GameObject topRankUp;
    public GameObject topRankDown;

    [SerializeField]
    private UISprite tireIcon;
    [SerializeField]
    private UISprite tireGrade;

    [SerializeField]
    private UITweener[] scoreTweens;

    // 랭킹전 점수 및 결과 표시
    [SerializeField]
    public UILabel prevRankPoint;
    [SerializeField]
    public UILabel plusRankPoint;
    [SerializeField]
    public GameObject[] ResultToggle;       // 승패 텍스트 UI들 (0 : 승리, 1 : 패배, 2 : 무승부)

    int slotIndex;  // 본인의 슬롯 인덱스

    /// <summary>
    /// Reads the stored player's usn, so it can only be used after initData.
    /// </summary>
    public long PlayerUSN { get { return data.usn; } }

    void Awake()
    {
        // The chat bubble starts hidden and only SetEmoticon turns it on.
        emoticon.SetActive(false);
    }

    // Use this for initialization
    void Start()
    {
    }

    void OnDestroy()
    {
        // Drops the references so the player data and popup are not held by a destroyed component.
        data = null;
        parentPopup = null;
    }

    /// <summary>
    /// 랭킹 점수 표시
    /// </summary>
    /// <param name="ladderPrevPoint"></param>
    /// <param name="ladderPointChange"></param>
    /// <param name="winnerTeam"></param>
    public void OnPlayTween(int ladderPrevPoint, int ladderPointChange, TeamType winnerTeam, bool showTierPoint)
    {
      // If no score tweens are assigned, the method returns before updating points or result
      // markers.
      if(scoreTweens == null) return;
      // 랭킹전 점수 표시 (배열의 0번 Slot에 들어있는 UniqueId가 MainSystem.user.Usn 와 같으면.
      if(prevRankPoint && plusRankPoint)
      {
        // Both labels are hidden first, so every other player's slot stays without points. Only
        // the local user's slot turns them back on, and then only as far as showTierPoint allows.
        prevRankPoint.gameObject.SetActive(false);
        plusRankPoint.gameObject.SetActive(false);
        //받아온 데이터가 본인 캐릭터의 정보라면 본인 점수 표시
        if(data.usn == MainSystem.user.Usn)
        {
          prevRankPoint.gameObject.SetActive(showTierPoint);
          plusRankPoint.gameObject.SetActive(showTierPoint);
          prevRankPoint.text = ladderPrevPoint.ToString();
          // A change of 12 shows "+12", 0 shows "+0", and -5 keeps its own sign as "-5".
          if(ladderPointChange >= 0) plusRankPoint.text = string.Format("+{0}", ladderPointChange);
          else plusRankPoint.text = ladderPointChange.ToString();
        }
      }

      // 승패표시
      for(int i = 0 ; i < ResultToggle.Length; i++)
      {
        // Every marker is cleared before one is chosen. The indices used below (0 win, 1 lose, 2
        // draw) mean ResultToggle needs at least three entries.
        ResultToggle[i].SetActive(false);
      }
      if(TeamType.Neutral == winnerTeam)
      {
        ResultToggle[2].SetActive(true);
      }
      else {   // 승리팀이 중립 팀 이아니면 승패표시.
        if(data.team == winnerTeam)
        {
          ResultToggle[0].SetActive(true); // 승리
        }
        else {
          ResultToggle[1].SetActive(true); // 패배
        }
      }
      // The score animations start only after the texts and markers above are in place.
      for(int i =0; i < scoreTweens.Length; i++)
      {
        scoreTweens[i].enabled = true;
      }
    }
    /// <summary>
    /// Call this before any other member that uses the player data. winnerTeam greys the loser's
    /// portrait, and _afterTopRankingInfo holds post-match rankings that InitTopRank uses in 1vs1.
    /// </summary>
    public void initData(PlayerData _data, int _slotIndex, TeamType winnerTeam, List<Game.RankingInfo> _afterTopRankingInfo)
    {
      data = _data;
      slotIndex = _slotIndex;

      // 매칭 유저 정보에서 외형 정보 추출
      MatchUserData? _muData = null;
      int foilId = 0;
      // The return value is ignored here. If there is no match entry, foilId stays 0 and the
      // no-leader branch below skips the era image.
      MainSystem.GetMatchUserData(_data.usn, out _muData);
      if (_muData != null)
      {
        foilId = _muData.Value.foilId;
      }

      if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
      {
        if (_muData != null && leaderImg != null && leaderImg_Gray != null)
        {
          // 공덱이나 암덱에 따른 진영 아이콘 노출
          TeamType deckFaction = (TeamType)(_muData.Value.decks[0] / 100000);
          // The image id depends on deck side and on whether this is the viewer's team. Dark gives
          // 8002 and any other side gives 8003; a player not on UnitManager.MyTeam adds 2, giving
          // 8004 or 8005.
          int era = (deckFaction == TeamType.Dark) ? 8002 : 8003;
          if (_data.team != UnitManager.MyTeam)
            era += 2;

          // The winner uses the coloured image and the loser the grey one. Exactly one of the two
          // is left active.
          if (_data.team == winnerTeam)
          {
            leaderImg.gameObject.SetActive(true);
            leaderImg_Gray.gameObject.SetActive(false);
            StringTable.GetPortraitD(leaderImg, era);
          }
          else
          {
            leaderImg.gameObject.SetActive(false);
            leaderImg_Gray.gameObject.SetActive(true);
            StringTable.GetPortraitD(leaderImg_Gray, era);
          }

          // 색상
          faction.spriteName = StringTable.GetFactionSprite2((deckFaction == TeamType.Dark) ? 7 : 8);
        }
      }
      else if (leaderFace)
      {
        CardProperty prop = GameBridge.GetCardProperty(data.cardId);
        leaderFace.SetPortraitD2(data.cardId, foilId);
        faction.spriteName = StringTable.GetFactionSprite2((int)prop.ERA);

        // On a draw (Neutral) no one is greyed out; otherwise only players outside the winning
        // team are.
        if (winnerTeam == TeamType.Neutral)
        {
          leaderFace.SetGray(false);
        }
        else
        {
          leaderFace.SetGray(_data.team != winnerTeam);
        }
      }
      // This is the default text. It is replaced further down when the match data carries a
      // non-empty clan name.
      clanLabel.text = StringTable.Get("CLAN_NOT");
      for (int i = 0; i < nicknameLabel.Length; i++)
      {
          // Appending "" turns a null nickname into an empty string instead of leaving the label
          // null.
          nicknameLabel[i].text = data.nickname + "";
      }

      // Runs after data is assigned, because InitTopRank looks up the player by data.usn.
      InitTopRank(_afterTopRankingInfo);

      // Tier icons are visible only in ladder modes. tierCode packs the tier and grade: 1203 gives
      // tier 12 (1203 / 100) and grade 3 (1203 % 100).
      for (int i = 0; i < MainSystem.matchUserList.Count; i++)
      {
        if (MainSystem.matchUserList[i].usn == _data.usn)
        {
          MatchUserData matchUserData = MainSystem.matchUserList[i];
          tireIcon.gameObject.SetActive(BattleEnumExtension.IsLadderMode(MainSystem.level.mode));
          tireGrade.gameObject.SetActive(BattleEnumExtension.IsLadderMode(MainSystem.level.mode));

          if (BattleEnumExtension.IsLadderMode(MainSystem.level.mode))
          {
            tireIcon.spriteName = StringTable.GetTierSprite(matchUserData.tierCode / 100);
            tireGrade.spriteName = StringTable.GetTierGradeSprite(matchUserData.tierCode / 100, matchUserData.tierCode % 100);
          }
        }
      }

      // 클랜이름 조회
      MatchUserData? muData;
      muData = null;
      if (MainSystem.GetMatchUserData(data.usn, out muData))
      {
        if (muData.Value.clanName != null && muData.Value.clanName.Length > 0)
        {
          clanLabel.text = muData.Value.clanName;
        }

        // 덱 오름차순 정렬
        int[] decks = new int[muData.Value.decks.Length];
        Array.Copy(muData.Value.decks, decks, decks.Length);
        if (decks != null)
          Array.Sort(decks, (item1, item2) =>
          {
            CardProperty charterA = GameBridge.GetCardProperty(item1 / 100);
            CardProperty charterB = GameBridge.GetCardProperty(item2 / 100);

            if (charterB.GRADE.Value == charterA.GRADE.Value)
            {
              return item1.CompareTo(item2);
            }
            else
            {
              return charterB.GRADE.Value.CompareTo(charterA.GRADE.Value);
            }
          });
      }
    }

    void InitTopRank(List<Game.RankingInfo> _afterTopRankingInfo)
    {
      // If the player is not in matchUserList, this default struct stays in place with usn and
      // ranking at their default values.
      MatchUserData matchUserData = new MatchUserData();
      for (int i = 0; i < MainSystem.matchUserList.Count; i++)
      {
        if (data.usn == MainSystem.matchUserList[i].usn)
        {
          matchUserData = MainSystem.matchUserList[i];
          break;
        }
      }

      // Training shows a ranking only on the local user's slot, using the profile ranking. Both
      // arrows stay hidden.
      if (MainSystem.level.mode == BattleEnum.Off_Training)
      {
        if (matchUserData.usn == MainSystem.user.Usn)
          topRanking.UpdateUI(MainSystem.user.Ranking);
        else
          topRanking.gameObject.SetActive(false);

        topRankUp.SetActive(false);
        topRankDown.SetActive(false);
        return;
      }
      else if (MainSystem.level.mode != BattleEnum.On_1vs1)
      {
        if (topRankUp)
          topRankUp.SetActive(false);
        if (topRankDown)
          topRankDown.SetActive(false);

        topRanking.UpdateUI(matchUserData.ranking);
        return;
      }

      // In 1vs1 a null list leaves the badge as it is in the prefab.
      if (_afterTopRankingInfo != null)
      {
        if (matchUserData.usn == MainSystem.user.Usn)
        {
          for (int i = 0; i < _afterTopRankingInfo.Count; i++)
          {
            if (_afterTopRankingInfo[i].usn == MainSystem.user.Usn)
            {
              // A post-match rank of 0 gets no arrow effect, but the before/after ranking UI is
              // still updated.
              if (_afterTopRankingInfo[i].ranking != 0 && MainSystem.level.mode == BattleEnum.On_1vs1)
              {
                InitAppearTopRankEffect(matchUserData.ranking, _afterTopRankingInfo[i].ranking);
              }
              topRanking.UpdateChangeRankUI(matchUserData.ranking, _afterTopRankingInfo[i].ranking);

              break;
            }
          }
        }
        else
        {
          // For an opponent, a one-entry list keeps their pre-match rank. Two or more entries show
          // the opponent's own post-match rank if it is in the list.
          if (_afterTopRankingInfo.Count == 1)
          {
            topRanking.UpdateUI(matchUserData.ranking);
            return;
          }
          else if (_afterTopRankingInfo.Count >= 2)
          {
            for (int i = 0; i < _afterTopRankingInfo.Count; i++)
            {
              if (_afterTopRankingInfo[i].usn == matchUserData.usn)
              {
                topRanking.UpdateUI(_afterTopRankingInfo[i].ranking);
                break;
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// A smaller rank number is better, so going from 5 to 8 shows the down arrow. Leaving the
    /// visible range shows down, entering it shows up, and staying outside shows neither. A
    /// prevRank of 0 counts as unranked, so any positive afterRank shows up.
    /// </summary>
    void InitAppearTopRankEffect(int prevRank, int afterRank)
    {
      if (!topRanking.IsHideRanking(prevRank) && topRanking.IsHideRanking(afterRank))
      {
        topRankUp.SetActive(false);
        topRankDown.SetActive(true);
      }
      else if (topRanking.IsHideRanking(prevRank) && !topRanking.IsHideRanking(afterRank))
      {
        topRankUp.SetActive(true);
        topRankDown.SetActive(false);
      }
      else if (topRanking.IsHideRanking(prevRank) && topRanking.IsHideRanking(afterRank))
      {
        topRankUp.SetActive(false);
        topRankDown.SetActive(false);
      }
      else
      {
        if (prevRank == 0)
        {
          if (afterRank > prevRank)
            topRankUp.SetActive(true);
        }
        else
        {
          if (prevRank < afterRank)
          {
            topRankDown.SetActive(true);
          }
          else if (prevRank > afterRank)
          {
            topRankUp.SetActive(true);
          }
          else
          {
            topRankUp.SetActive(false);
            topRankDown.SetActive(false);
          }
        }
      }
    }

    /// <summary>
    /// True while either arrow is active, meaning InitAppearTopRankEffect found a visible rank
    /// change.
    /// </summary>
    public bool IsTopRankEffect()
    {
      return topRankUp.activeSelf || topRankDown.activeSelf;
    }

    public void SetParentPopup(IngameResultPopup popup)
    {
      parentPopup = popup;
    }

    public void DisableLikeButton()
    {
    }

    /// <summary>
    /// Own-team slots slide the bubble left to right with the chat frame unflipped. Other slots
    /// slide right to left with the frame mirrored horizontally.
    /// </summary>
    public void SetLeftRightData(bool isTeamPlay, bool isMyTeam, TeamType team)
    {
      TweenPosition emoticonTween = emoticon.GetComponent<TweenPosition>();

      // 1:1 인 경우
      if (!isTeamPlay)
      {
        if (isMyTeam)
        {
          NGUIUtil.TweenPosLeftToRight(emoticonTween);

          chat_frame_sprite.flip = UIBasicSprite.Flip.Nothing;
        }
        else
        {
          NGUIUtil.TweenPosRightToLeft(emoticonTween);

          chat_frame_sprite.flip = UIBasicSprite.Flip.Horizontally;
        }
      }
      // 팀전인 경우
      else
      {
        if (isMyTeam)
        {
          NGUIUtil.TweenPosLeftToRight(emoticonTween);

          chat_frame_sprite.flip = UIBasicSprite.Flip.Nothing;
        }
        else
        {
          NGUIUtil.TweenPosRightToLeft(emoticonTween);

          chat_frame_sprite.flip = UIBasicSprite.Flip.Horizontally;
        }
      }
    }

    /// <summary>
    /// Returns true only for the slot whose player matches uid, so a caller can stop scanning once
    /// one slot accepts.
    /// </summary>
    public bool SetEmoticonTo(long uid, int iEmoticon)
    {
      if (data.usn == uid)
      {
        SetEmoticon(iEmoticon);
        return true;
      }
      return false;
    }
    /// <summary>
    /// 이모티콘 숨기기
    /// </summary>
    internal void HideEmoticon()
    {
      if (emoticon != null)
      {
        emoticon.SetActive(false);
      }
    }
    /// <summary>
    /// Does nothing while emotes are turned off in settings. Icon TYPE 1 shows the sprite named by
    /// RES_NAME; any other type shows RES_NAME as a localized string key.
    /// </summary>
    public void SetEmoticon(int iEmotion)
    {
      if (!GalacticDisplay.SettingsController.EmotesEnabled)
      {
        return;
      }
      emoticon.SetActive(true);
      EmotionListData iconData = GameBridge.GetEmotionIcon(iEmotion);
      if (iconData == null)
        return;

      if (iconData.TYPE == 1)
      {
        emoticonText.gameObject.SetActive(false);
        emoticonSprite.gameObject.SetActive(true);
        emoticonSprite.spriteName = iconData.RES_NAME;
      }
      else
      {
        emoticonText.gameObject.SetActive(true);
        emoticonSprite.gameObject.SetActive(false);
        emoticonText.text = StringTable.Get(iconData.RES_NAME);
      }

      // Each tweener is reset before it plays, so a repeated emoticon restarts its animation
      // instead of staying at its end state.
      UITweener[] tweener = emoticon.GetComponents<UITweener>();
      for (int i = 0; i < tweener.Length; i++)
      {
        tweener[i].ResetToBeginning();
        tweener[i].PlayForward();
      }
    }



    /// <summary>
    /// The like is sent for this slot's player only when a SingleModeGame UI can be found.
    /// </summary>
    public void OnClickLikeBtn()
    {
      SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();

      if (mode != null)
      {
        mode.ingameResult.SendLike(data.usn);
      }
    }

    public void AddLikeCount(bool byMySelf)
    {
    }

    public void OnClick_ToolTip(GameObject targetObj)
    {
      if (parentPopup)
      {
        parentPopup.SetCurrentToolTip(targetObj);
      }
    }

    public void OnClick_PlayerInfo()
    {
    }

}
