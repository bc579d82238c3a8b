/*
 * Result portrait variant with two ways to fill it. One initData overload takes a battle-log
 * player record; it shows the first deck card and the stored tier, and leaves all result markers
 * and kill counts hidden. The other takes live PlayerData with match data, builds a portrait that
 * depends on the mode, and ends by calling UpdateGameResult with the winner reported by
 * SingleModeGame. PlayTween slides the slot with a delay staggered by slotIndex, and the emoticon
 * members mirror those of GameResultPlayerPortrait.
 */
using UnityEngine;

public class GameResultPlayerPortrait_Type2 : MonoBehaviour
{
	PopupSystem parentPopup = null;

	[SerializeField]
	FoilCardItem faceSprite;
	[SerializeField]
	UILabel[] nickNameLabel;
	[SerializeField]
	UILabel clanNameLabel;
	[SerializeField]
	UILabel leaderKillLabel;
	[SerializeField]
	UILabel towerKillLabel;
	[SerializeField]
	TweenPosition tweenPos;

	[SerializeField]
	UISprite tierGradeImgMy = null;
	[SerializeField]
	UISprite tierImg = null;
	[SerializeField]
	UISprite faction;
	/// <summary>
	/// Holds 1 until one of the initData overloads replaces it.
	/// </summary>
	private int tierCode = 1;

	[SerializeField]
	TopRankingUI topRankingUI = null;

	[SerializeField]
	GameObject resultWin = null;
	[SerializeField]
	GameObject resultDraw = null;
	[SerializeField]
	GameObject resultLose = null;

  [SerializeField]
  GameObject emoticon = null;
	[SerializeField]
	private UILabel emoticonText;
	[SerializeField]
	private UISprite emoticonSprite;

  PlayerData playerData;
	public PlayerData data { get { return playerData; } }
	int slotIndex;  // 본인의 슬롯 인덱스

	void Awake()
	{
    if(emoticon)
      emoticon.SetActive(false);
  }
	// Use this for initialization
	void Start()
	{
	}

	// Update is called once per frame
	void Update()
	{
	}
  /// <summary>
  /// In the battle-log path the portrait card is the first deck entry divided by 100, and the foil
  /// is taken from the log record.
  /// </summary>
  public void initData(WWWResponse.BattleLog.Player _data, int _slotIndex, int _tierCode, int _winFactionId)
	{
		slotIndex = _slotIndex;
		tierCode = _tierCode;

		int cardId = _data.cardDeck[0] / 100; ;
    CardProperty prop = GameBridge.GetCardProperty(cardId);
    faceSprite.SetPortraitD2(cardId, _data.foil_id);
    
    faction.spriteName = StringTable.GetFactionSprite2((int)prop.ERA);
    for (int i = 0; i < nickNameLabel.Length; i++)
    {
        nickNameLabel[i].text = _data.NickName;
    }
		clanNameLabel.text = _data.ClanName;

		// The kill labels get their text but stay hidden here; only UpdateGameResult shows them.
		towerKillLabel.gameObject.SetActive(false);
		leaderKillLabel.gameObject.SetActive(false);
		towerKillLabel.text = _data.broken_tower.ToString();
		leaderKillLabel.text = _data.kill_leader.ToString();

		if (topRankingUI != null)
		{
			topRankingUI.UpdateUI(_data.ranking);
		}

		tierImg.enabled = true;
		tierGradeImgMy.enabled = true;

		tierImg.spriteName = StringTable.GetTierSprite(tierCode / 100);
		tierGradeImgMy.spriteName = StringTable.GetTierGradeSprite(tierCode / 100, tierCode % 100);

		resultWin.SetActive(false);
		resultDraw.SetActive(false);
		resultLose.SetActive(false);
	}

  /// <summary>
  /// The live path needs SingleModeGame to be present, because the last step asks it for the
  /// winning team.
  /// </summary>
  public void initData(PlayerData _data, int _slotIndex, bool _isMainTeam, int _tierCode)
	{
		playerData = _data;
		slotIndex = _slotIndex;
		tierCode = _tierCode;
		int cardId = playerData.cardId;
		int foilId = 0;
    TeamType faction = TeamType.Unknown;

    // 매칭 유저 정보에서 외형 정보 추출
    MatchUserData? _muData = null;
		CardProperty prop = GameBridge.GetCardProperty(cardId);
		MainSystem.GetMatchUserData(playerData.usn, out _muData);
	  // In replay or observer mode, the match data supplies the foil and, in no-leader modes, the
	  // deck side.
	  if (MainSystem.level.mode == BattleEnum.Replay ||
        MainSystem.IsObserver)
    {
      // 리플레이거나, 옵저버 일 경우, 본인 덱에서 가져오기
      if (_muData != null)
      {
        	if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
          {
            // 공덱이나 암덱에 따른 진영 아이콘 노출
            faction = (TeamType)(_muData.Value.decks[0] / 100000);
            // Dark gives 8002 and any other side gives 8003; a player not on the main team adds 2.
            cardId = (faction == TeamType.Dark) ? 8002 : 8003;
            if (_isMainTeam == false)
              cardId += 2;
          }
          foilId = _muData.Value.foilId;
      }
    }
    
    if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
    {
			// When the replay/observer path did not set a side, the player's own team decides the
			// sprite.
			if (faction == TeamType.Unknown)
				faction = data.team;

      faceSprite.SetPortraitD2_withoutEffect(cardId);
      // Sprite 7 is used for Dark and 8 for every other side.
      this.faction.spriteName = StringTable.GetFactionSprite2((faction != TeamType.Dark) ? 8 : 7);
    }
    else
    {
      faceSprite.SetPortraitD2(cardId, foilId);
      this.faction.spriteName = StringTable.GetFactionSprite2((int)prop.ERA);
    }

    for (int i = 0; i < nickNameLabel.Length; i++)
    {
      nickNameLabel[i].text = playerData.nickname + "";
    }

    clanNameLabel.text = StringTable.Get("CLAN_NOT");
    if (_muData != null && _muData.Value.clanName != null && _muData.Value.clanName.Length > 0)
    {
      clanNameLabel.text = _muData.Value.clanName;
    }

    towerKillLabel.text = playerData.score.DestroyTower.ToString();
    leaderKillLabel.text = playerData.score.KillCount.ToString();

    if (topRankingUI != null && _muData != null)
    {
      // Ranking is shown only when the player has match data.
      topRankingUI.UpdateUI(_muData.Value.ranking);
    }

    // Tier icons appear only when there are at most two match users; larger matches disable them.
    if (MainSystem.matchUserList.Count <= 2)
    {
      tierImg.enabled = true;
      tierGradeImgMy.enabled = true;

      tierImg.spriteName = StringTable.GetTierSprite(tierCode / 100);
      tierGradeImgMy.spriteName = StringTable.GetTierGradeSprite(tierCode / 100, tierCode % 100);
    }
    else
    {
      tierImg.enabled = false;
      tierGradeImgMy.enabled = false;
    }

    // Markers are cleared here because UpdateGameResult only turns one on and never clears the
    // others.
    resultWin.SetActive(false);
    resultDraw.SetActive(false);
    resultLose.SetActive(false);

    SingleModeGame ingame = MainSystem.ui.Get<SingleModeGame>();
    UpdateGameResult(ingame.GetWinnerTeam(), playerData.team);
  }

	public void SetParentPopup(PopupSystem popup)
	{
		parentPopup = popup;
	}
	public T GetParentPopup<T>() where T : PopupSystem
	{
		return parentPopup as T;
	}

  public void OnClick_ToolTip(GameObject targetObj)
  {
  }
  /// <summary>
  /// The current y and z replace those in the tween, so only x animates. The delay grows by 0.2 s
  /// per slot: slot 2 waits 0.2 × 2 + 1.5 = 1.9 s.
  /// </summary>
  public void PlayTween(bool forward = true)
  {
		Vector3 prevPos = transform.localPosition;
		tweenPos.from = new Vector3(tweenPos.from.x, prevPos.y, prevPos.z);
		tweenPos.to = new Vector3(tweenPos.to.x, prevPos.y, prevPos.z);
		if (forward)
    {
      tweenPos.delay = 0.2f * slotIndex + 1.5f;
      tweenPos.PlayForward();
    }
    else
    {
      tweenPos.delay = 0.2f * slotIndex + 1.5f;
      tweenPos.PlayReverse();
    }
  }
  /// <summary>
  /// Draw and win keep the portrait in colour, and loss greys it. The kill counters are revealed at
  /// the end.
  /// </summary>
  public void UpdateGameResult(TeamType _winnerTeam, TeamType _myTeam)
  {
    SingleModeGame mode = MainSystem.ui.Get<SingleModeGame>();

    // 무승부
    if (_winnerTeam == TeamType.Neutral) // 무승부
    {
      resultDraw.SetActive(true);
      faceSprite.SetGray(false);
    }
    // 승리
    else if (_myTeam == _winnerTeam) // 승리
    {
      resultWin.SetActive(true);
      faceSprite.SetGray(false);
    }
    // 패배
    else
    {
      resultLose.SetActive(true);
      faceSprite.SetGray(true);
    }

    towerKillLabel.gameObject.SetActive(true);
    leaderKillLabel.gameObject.SetActive(true);
  }


  /// <summary>
  /// Returns true only when uid is this slot's player, and reads playerData, so the PlayerData
  /// overload of initData must have run.
  /// </summary>
  public bool SetEmoticonTo(long uid, int iEmoticon)
	{
		if (playerData.usn == uid)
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
  /// The emoticon object is null-checked here, unlike in GameResultPlayerPortrait. TYPE 1 selects a
  /// sprite; any other type selects localized text.
  /// </summary>
  public void SetEmoticon(int iEmotion)
	{
		if (!GalacticDisplay.SettingsController.EmotesEnabled)
		{
			return;
		}
		if(emoticon)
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
		if(emoticon)
    {
      UITweener[] tweener = emoticon.GetComponents<UITweener>();
      for (int i = 0; i < tweener.Length; i++)
      {
        tweener[i].ResetToBeginning();
        tweener[i].PlayForward();
      }
    }
  }
}
