/*
 * Holds player-level table rows, a per-type reward summary built from a server reward list, a
 * login settings record and a static grab bag of client helpers. The level rows expose an int key
 * through IProperty<int>, one by type id and one by level. UserRewardData rebuilds all three
 * reward slots on every SetData call from the entries' type codes. Util's helpers are independent,
 * apart from SafeArea, whose static fields cache the stored option and the detected result. Those
 * caches are reused across calls, and the detection is redone only when the screen size changes.
 */
using System;

using UnityEngine;

/// <summary>
///  유저 레벨 Max 프로퍼티
/// </summary>
public class UserLevelMaxProperty : IProperty<int>
{
    public NmIntImpl        TYPE_ID;                // 프로퍼티 ID
    public NmIntImpl        LEVEL_MAX;              // 유저 레벨 최대치

    /// <summary>
    /// The key is TYPE_ID converted to int, so a lookup by key finds this row by its type id.
    /// </summary>
    public int GetKey()
    {
        return (int)TYPE_ID;
    }
}

/// <summary>
/// 유저 레벨 프로퍼티
/// </summary>
public class UserLevelProperty : IProperty<int>
{
    public NmIntImpl        LEVEL;              // 레벨 1~50
    public NmInt64Impl      NEED_EXP;           // 전수로 경험치 (해당 레벨에 필요한 경험치)

    /// <summary>
    /// The key is the level itself, so each level maps to a single row.
    /// </summary>
    public int GetKey()
    {
        return (int)LEVEL;
    }
}

//------------------------------------------------------------------------------------

/// <summary>
/// 유저 보상 요약 데이터.
/// </summary> 
public class UserRewardData
{
    public class VictoryReward
    {
        public int      tier;
        public int      groupId;
        public int      step;
        public int      count;          // 생성 가능한 골드박스 개수

        public long     possibleTime;   //마지막으로 생성한 일자    

        /// <summary>
        /// Copies one type 1 reward entry; possible_time is cast to long so every timestamp field
        /// in these classes is a long.
        /// </summary>
        public VictoryReward(WWWResponse.RewardInfo _rewardInfo)
        {
            this.tier = _rewardInfo.tier;
            this.groupId = _rewardInfo.group_id;
            this.step = _rewardInfo.step;
            this.count = _rewardInfo.create_count;

            this.possibleTime = (long)_rewardInfo.possible_time;
        }
    }

    public class AttendReward
    {
        public int      step;           // 연속 일수
        public int      tier;           // 0일때 노멀

        public AttendReward(WWWResponse.RewardInfo _rewardInfo)
        {
            this.step = _rewardInfo.step;
            this.tier = _rewardInfo.tier;
        }
    }

    public class FreeReward
    {
        public long     createTime;     // 생성
        public int      tier;           // 몇일 박스
        public long     possibleTime;   // 다음

        public FreeReward(WWWResponse.RewardInfo _rewardInfo)
        {
            createTime = (long)_rewardInfo.create_time;
            tier = _rewardInfo.tier;
            possibleTime = (long)_rewardInfo.possible_time;
        }
    }

    public VictoryReward    victoryReward;    // 가장 최근 승리 정보 (null === 최근 승리 이력 없음)
    public AttendReward     attendReward;     // 출석 보상            (null === 출석 보상 정보 없음)
    /// <summary>
    /// Stays null when no type 3 entry arrived or when SetData was told to skip free rewards.
    /// </summary>
    public FreeReward       freeReward;       // 무료 보상

    //-----------------------------------------------------------

    public UserRewardData()
    {
        ClearData();
    }

    public void ClearData()
    {
        victoryReward = null;
        attendReward = null;
        freeReward = null;
    }
    /// <summary>
    /// Passes true, so free rewards are stored and the reward news check runs.
    /// </summary>
    public void SetData(WWWResponse.RewardInfo[] _rewardInfo)
    {
        SetData(_rewardInfo, true);
    }

    /// <summary>
    /// ClearData runs first, so any reward type missing from the array ends up null rather than
    /// keeping an older value. A null array leaves all three slots null. If several entries share a
    /// type, the last one wins, and unknown type codes are ignored.
    /// </summary>
    public void SetData(WWWResponse.RewardInfo[] _rewardInfo, bool _includeFreeReward)
    {
        ClearData();

        if (_rewardInfo == null)
            return;

        for (int i = 0; i < _rewardInfo.Length; i++)
        {
            switch (_rewardInfo[i].type)
            {
                case 1: // 승리 정보
                    victoryReward = new VictoryReward(_rewardInfo[i]);
                    break;
                case 2: // 출석 보상
                    attendReward = new AttendReward(_rewardInfo[i]);
                    break;
                case 3: // 무료 보상
                    {
                        if (_includeFreeReward)
                        {
                            freeReward = new FreeReward(_rewardInfo[i]);
                            // Runs right after freeReward is assigned, once for each type 3 entry
                            // stored.
                            MainSystem.alarm.CheckRewardNews();
                        }
                    }
                    break;
                default:
                    break;
            }
        }
    }
}



// 로그인 시 파싱
[Serializable]
public class UserSettingInfo
{
	public long usn;
	public string nickname;
	public string clanname; // 연맹명
	public int tier_code; // 티어
	public int faction; // 진영(성향)
	public int elo;
	public int ladder;
}


/// <summary>
/// 기이 한 유틸 함수들
/// </summary>
public static class Util
{
    /// <summary>
    /// Walks from the last index down, so removing a child never shifts the index of a child still
    /// to be visited. This matters for DestroyImmediate. Destroy defers removal, so childCount does
    /// not change during the loop. A null parent does nothing.
    /// </summary>
    static public void DestroyChild(Transform parentTrans, bool bImmediate = false)
    {
        if (parentTrans == null)
            return;

        for(int i = parentTrans.childCount - 1; i >= 0; i--)
        {
            Transform childTrans = parentTrans.GetChild(i);
            if (childTrans != null)
            {
                if (bImmediate == true)
                {
                    UnityEngine.Object.DestroyImmediate(childTrans.gameObject);
                }
                else
                {
                    UnityEngine.Object.Destroy(childTrans.gameObject);
                }
            }
        }  
    }

    /// <summary>
    /// Assigning parent keeps the world pose, so the three lines that follow reset it to the
    /// parent's origin with no rotation and unit scale. If either object is null, nothing happens.
    /// </summary>
    static public void SetDefaultAttach(GameObject parentObj, GameObject childObj)
    {
        if( parentObj != null && childObj != null)
        {
            childObj.transform.parent = parentObj.transform;
            childObj.transform.localPosition = Vector3.zero;
            childObj.transform.localRotation = Quaternion.identity;
            childObj.transform.localScale = Vector3.one;
        }
    }

    static public bool UseLocalPathFinding()
    {
        // The block flag overrides the server feature. With no server object the result is also
        // false.
        if (MainSystem.BlockLocalPathFinding)
            return false;

        return (MainSystem.server != null && MainSystem.server.feature.uselocalpathfinding_yn);
    }

    static public int GetEntityFlag(int teamType, int unitId)
    {
        // Team type goes above bit 24 and the unit id below it. Example: teamType 2, unitId 5
        // gives 33554432 | 5 = 33554437. The two parts stay separable only while unitId is
        // non-negative and below 2^24.
        return (teamType << 24) | (unitId);
    }

    static public bool IsNetworkGame()
    {
        // Both this and IsSingleMode return false while config is null, so they are not always
        // opposites.
        return (MainSystem.config != null && !MainSystem.config.isSingleMode);
    }

    static public bool IsSingleMode()
    {
        return (MainSystem.config != null && MainSystem.config.isSingleMode);
    }

    // 자신을 대신해 복제 하는 함수
	static public T ToCopy<T>(this T _target)
        where T : UnityEngine.MonoBehaviour
	{
		// The copy is placed under the same parent as the original.
		return ResourceManager.Instantiate<T>(_target, _target.transform.parent);
	}

	static public GameObject ToCopy(this GameObject _target)
	{
		return ResourceManager.Instantiate(_target, _target.transform.parent);
	}

	static public GameObject ToFloating<T>(this T _target)
        where T : UnityEngine.MonoBehaviour
    {
		// Creates a new child of the target's parent at the target's world position, then moves
		// the target under it. The target has to have a parent.
		GameObject floatingObj = NGUITools.AddChild(_target.transform.parent.gameObject);
		floatingObj.transform.position = _target.transform.position;
		_target.transform.parent = floatingObj.transform;
		return floatingObj;
	}

	static public GameObject ToFloating(this GameObject _target)
	{
		GameObject floatingObj = NGUITools.AddChild(_target.transform.parent.gameObject);
		floatingObj.transform.position = _target.transform.position;
		_target.transform.parent = floatingObj.transform;
		return floatingObj;
	}

    static public void SetSpriteName(this UISprite _sprite, string _spriteName)
    {
        // Delegates to UIAtlasGroup, which handles the sprite change.
        UIAtlasGroup.SetSpriteName(_sprite, _spriteName);
    }

	// 시대 스킬 체크 (카드ID 앞 3자리)
	static public int GetEraSkillId(int[] deckList)
	{
		// The deck needs more than this many matching cards, so at least four, to earn an era
		// skill.
		const int howMany = 3;
		
		if (deckList.Length > 0)
		{
			// Deck entries are card codes, and dividing by 100 gives the card id used for the
			// lookup. An empty list or an unknown first card returns -1.
			CardProperty firstCard = GameBridge.GetCardProperty(deckList[0] / 100); // 카드 코드가 넘어옴. 3자리가 넘을 수 있게끔 100으로 해줌.
			if (null == firstCard)
				return -1;
			
			int currEra = firstCard.ERA;
			int currFaction = firstCard.FACTION;
			int currNum = 1;
			
			for (int i = 0; i < deckList.Length; i++)
			{
				// Index 0 is already counted by currNum starting at 1.
				if (i == 0) continue;
				CardProperty card = GameBridge.GetCardProperty(deckList[i] / 100); // 카드 코드가 넘어옴. 3자리가 넘을 수 있게끔 100으로 해줌.
                // Only cards of the first card's faction count, and only if their era matches the
                // first card's era or is one of the two wildcard eras.
                if (card != null && card.FACTION == currFaction)
                    if (card.ERA == currEra || card.ERA == 7 || card.ERA == 8) //무 또는 통 시대면
                        currNum++;
			}
			
			if (currNum > howMany)
			{
				// Example: first-card era 2 with five matching cards gives 2 * codePos + 5 +
				// eraPos.
				int eraSkillId = currEra * CardDef.codePos + currNum + CardDef.eraPos;

				return eraSkillId;
			}
		}

		return -1;
	}

    /// <summary>
    /// 바이트 배열을 해시스트링으로 변환.
    /// </summary>
    /// <param name="_byteList"></param>
    /// <returns></returns>
    static public string GetHashString(byte[] _byteList)
    {
        using (var md5 = System.Security.Cryptography.MD5.Create())
        {
            // MD5 yields 16 bytes. Each becomes two uppercase hex digits through "X2", so the
            // string is 32 characters long.
            var hash = md5.ComputeHash(_byteList);
            var sb = new System.Text.StringBuilder();

            for (int i = 0; i < hash.Length; i++)
                sb.Append(hash[i].ToString("X2"));

            return sb.ToString();
        }
    }

    /// <summary>
    /// 닉네임 관련 기능 모음.
    /// </summary>
    public class NickName
    {
        /// <summary>
        /// 게스트 유저인지 확인.
        /// </summary>
        /// <returns></returns>
        public static bool IsGuest(ref string nick)
        {
            // A '#' anywhere marks a guest. The first character is then dropped, and the shortened
            // name is written back to the caller through ref.
            if (nick.Contains("#"))
            {
                nick = nick.Substring(1);   // 닉네임 변경.
                return true;
            }

            return false;
        }

        /// <summary>
        /// 닉네임에서 게스트를 제거한 닉네임을 리턴 한다.
        /// </summary>
        public static string WithoutGuestWord(string nick)
        {
            // Applies the same test and trim as IsGuest but leaves the caller's string untouched.
            if (nick.Contains("#"))
            {
                return nick.Substring(1);   // 닉네임 변경.
            }

            return nick;
        }
    }

    // 노치 대응
    public class SafeArea
    {
        /// <summary>
        /// These flags and the cached size let Detected skip recomputation until the resolution
        /// changes.
        /// </summary>
        private static bool _safeAreaCheck = false;
        private static bool _enableSafeArea = false;

        public static readonly float offset_LR_Ratio = 44.0f / 812.0f;
        public static readonly float offset_B_Ratio = 0.0f;

        // 에디터나 설정 이벤트 시에 사용하는 값
        private static int _safeAreaWidth;
        private static int _safeAreaHeight;

        /// <summary>
        /// 해상도 대응 설정(또는 미리보기) 설정 
        /// </summary>
        // {PlayerPrefs의 키}
        public const string CHOICE_KEY = "SWFA.Option.NotchPadding";

        // {PlayerPrefs의 값}
        private static int _choice = int.MinValue;

        /// 설정의 값 Getter/Setter
        /// {int.MinValue}: 아직 읽지 않음
        /// {-1}: 자동 판단에 위임, 기본 실행값
        /// {0}: 강제로 비활성화
        /// {1}: 강제로 활성화
        public static int Choice
        {
            get
            {
                if (_choice == int.MinValue)
                {
                    // A missing key reads as -1, which hands the decision to detection.
                    _choice = PlayerPrefs.HasKey(CHOICE_KEY) ? PlayerPrefs.GetInt(CHOICE_KEY) : -1;
                }
                return _choice;
            }

            set
            {
                _choice = value;
                // Any negative value removes the key, so the next read, even after a restart,
                // falls back to -1. Save writes the change out at once.
                if (value < 0)
                {
                    PlayerPrefs.DeleteKey(CHOICE_KEY);
                }
                else
                {
                    PlayerPrefs.SetInt(CHOICE_KEY, value);
                }
                PlayerPrefs.Save();
            }
        }

        /// <summary>
        /// 화면 좌우의 안전 공간 설정 사용 여부
        /// 설정값이 없으면 자동 판단 결과를 사용
        /// </summary>
        public static bool EnableSafeArea
        {
            get
            {
                int choice = Choice;
                // Only a stored 1 forces the padding on; 0, or any other non-negative value, gives
                // false. Negative values use Detected.
                return (choice >= 0) ? (choice == 1) : Detected;
            }
            set
            {
                // Writes straight into the cache that Detected returns, so the value holds only
                // until Detected next recomputes.
                _enableSafeArea = value;
            }
        }

        /// <summary>
        /// 안전 영역이 화면 너비보다 좁은 디바이스인지 판단
        /// </summary>
        public static bool Detected
        {
            get
            {
                // 좌우 안전 영역 사용 체크
                if (!_safeAreaCheck
                 || _safeAreaWidth != Screen.width
                 || _safeAreaHeight != Screen.height)
                {
                    _safeAreaCheck = true;
                    _safeAreaWidth = Screen.width;
                    _safeAreaHeight = Screen.height;

                    _enableSafeArea = false;
                    Rect safeArea = Screen.safeArea;

                    // The padding turns on when the safe area is more than one pixel narrower than
                    // the screen. Example: screen 2436 and safe width 2346 gives on, while a width
                    // of 2435.5 gives off.
                    if (safeArea.width < (float)Screen.width - 1f)
                    {
                        _enableSafeArea = true;
                    }
                    else
                    {
                        _enableSafeArea = false;
                    }

                    // Logs once per recomputation, not on every read.
                    Debug.Log("[SWFA port] safe area " + safeArea.ToString() + " of " + Screen.width.ToString() + "x" + Screen.height.ToString() + ": " + (_enableSafeArea ? "on" : "off"));
                }

                return _enableSafeArea;
            }
        }

        /// <summary>
        /// 화면 높이
        /// </summary>
        public static float Height
        {
            get
            {
                return Screen.height;
            }
        }
    }

    /// <summary>
    /// Each test divides the current NGUI touch's total drag by the screen height or width and
    /// checks that it is strictly greater than the ratio. It needs an active touch. Example: a
    /// height of 1000, a y delta of 150 and a ratio of 0.1 give 0.15 &gt; 0.1, so Up is true.
    /// </summary>
    public class CardDrag
    {
        // Up / Down / Left / Right

        public static bool IsDragThreshold_Up(float _dragThreshold_Ratio)
        {
            return (UICamera.currentTouch.totalDelta.y / Screen.height > _dragThreshold_Ratio);
        }

        public static bool IsDragThreshold_Down(float _dragThreshold_Ratio)
        {
            // Downward drags have negative y, so the delta is negated before the comparison.
            return ((-1 * UICamera.currentTouch.totalDelta.y) / Screen.height > _dragThreshold_Ratio);
        }

        public static bool IsDragThreshold_UpDown(float _dragThreshold_Ratio)
        {
            return (Mathf.Abs(UICamera.currentTouch.totalDelta.y) / Screen.height > _dragThreshold_Ratio);
        }

        public static bool IsDragThreshold_Left(float _dragThreshold_Ratio)
        {
            return ((-1 * UICamera.currentTouch.totalDelta.x) / Screen.width > _dragThreshold_Ratio);
        }

        public static bool IsDragThreshold_Right(float _dragThreshold_Ratio)
        {
            return (UICamera.currentTouch.totalDelta.x / Screen.width > _dragThreshold_Ratio);
        }

        public static bool IsDragThreshold_LeftRight(float _dragThreshold_Ratio)
        {
            return (Mathf.Abs(UICamera.currentTouch.totalDelta.x) / Screen.width > _dragThreshold_Ratio);
        }
    }
}
