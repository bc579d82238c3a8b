using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 각각의 플레이어의 데이터를 기술합니다.
/// </summary>
[System.Serializable]
public class PlayerData
{
    /// <summary>
    ///  having user account number which governing each user.
    /// </summary>
    public long usn { get; set; }

    /// <summary>
    /// the team index.
    /// </summary>
    public TeamType team { get; set; }

    /// <summary>
    /// card ID for player's leader.
    /// </summary>
    public int cardId
    {
        get
        {
            // Returns -1 until SetHeroID has created a property.
            if (this.property != null)
            {
                return property.CardId;
            }
            return -1;
        }
    }

    /// <summary>
    /// the level for player's leader.
    /// </summary>
    public int level
    {
        get
        {
            if (this.property != null)
            {
                return property.Level;
            }
            return -1;
        }
    }

    public int unitId { get; private set;}

    public int slotIndex { get; set; }

    public GameEntityProperty property { get; private set; }


    public int ping { get; set; }

    public int ladder_rank { get; set; }

    public bool isEscaped { get; set; }

    public string nickname { get; set; }

    public bool ai { get; set; }

    public Unit unit { get; set; }

    /// <summary>
    /// Current player score and game info.
    /// </summary>
    public InGameScoreData score { get; private set; }

    public int accountLevel { get; set; }

    public Dictionary<int, int> reduceCostList;

    //현재 플레이어 시대 부가 효과 (갑인 을축 , 숙련도 스킬에가려짐 VIP (100번)UI에서 표기시만 사용됨
    public int eraSkillId { get; set; }

    public PlayerData()
    {
        // accountLevel starts at 1 and eraSkillId at -1. reduceCostList stays null until assigned.
        this.score = new InGameScoreData();
        this.accountLevel = 1;
        this.eraSkillId = -1;
    }

	/// <summary>
	/// Sets the HeroID.
	/// </summary>
	/// <param name="_unitId">id of Hero which player use in battle.</param>
    /// <param name="refresh">whether update or not.</param>
	public void SetHeroID(int _unitId, bool refresh = false)
	{
        // In no-leader modes the passed id is replaced by a fixed unit id, so the caller's choice
        // is ignored there.
        if (MainSystem.level.mode.IsNoLeader())
        {
            _unitId = 600101;
        }

        // The property is rebuilt only when the id changes or refresh is true; otherwise the
        // existing property and its state are kept.
        if (refresh == true || this.unitId != _unitId)
        {
            this.unitId = _unitId;

            this.property = new GameEntityProperty(_unitId, -1, this.usn);
        }
    }

    public int GetReduceCost(int cardId)
    {
        // Returns 0 when there is no list or no entry for cardId.
        if (this.reduceCostList != null && this.reduceCostList.ContainsKey(cardId))
        {
            return this.reduceCostList[cardId];
        }

        return 0;
    }
}
