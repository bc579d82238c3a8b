/*
 * Drives one player portrait in the battle UI: face, faction emblem and level from a Unit, a frame
 * sprite chosen by alliance side, a ping indicator, and a death overlay. HeroDeath shows the dark
 * overlay, DoStartCoolTimeCountDown starts a countdown, and Update shrinks the overlay's fill to
 * zero over that time; HeroRevive hides it again.
 */
using UnityEngine;

public class PlayerPortrait : MonoBehaviour
{
	[SerializeField] private bool isAlliance = true;

	[SerializeField] private UISprite emblemSprite;
	[SerializeField] private UILabel levelLabel;
	[SerializeField] private UIProgressBar hpSlider;
	[SerializeField] private UISprite m_BlackSprite;

	[SerializeField] private UISprite m_FaceSprite;
	[SerializeField] private UITweener m_ReviveTweener;
	[SerializeField] private UITweener m_WarnningTweener;

	[SerializeField] private UISprite m_GageSprite;
	[SerializeField] private UISprite m_GageBGSprite;

	float m_CoolTime = 0;
	float m_RemainCoolTime = 0;

	public int EntityID = -1;
	public long PlayerUSN;
	public float HpValue
	{
		set
		{
			hpSlider.value = value;
		}
	}


	/// <summary>
	/// 최대 30프레임
	/// 0.1세컨드를 기준으로 계산
	/// </summary>
	public int GetFrameRateForPing(double ping)
	{
		// Scales 30 by 0.1 / ping and caps the result at 30. For example, 0.05 gives 30, 0.2 gives
		// 15 and 0.5 gives 6.
		return (int)Mathf.Min((int)(0.1f / ping * 30), 30);
	}

	public UISprite ping_sprite;
	public string[] ping_sprite_name;

	/// <summary>
	/// 조건에 따른 핑 그래프 출력
	/// </summary>
	public void Update_Ping(double ping)
	{
		int framerate = GetFrameRateForPing(ping);
		int index = ping_sprite_name.Length;

		// Results map to sprite index 0 at 30, 1 from 10, 2 from 7 and 3 below that. The clamp
		// keeps the index inside a shorter ping_sprite_name array.
		if (framerate >= 30)
		{
			index = 0;
		}
		else if (framerate >= 10)
		{
			index = 1;
		}
		else if (framerate >= 7)
		{
			index = 2;
		}
		else
		{
			index = 3;
		}

		index = Mathf.Clamp(index, 0, ping_sprite_name.Length - 1);

		ping_sprite.spriteName = ping_sprite_name[index];
	}

	void Start()
	{
		HeroRevive();
		InitWarnning();
	}

	public void Init(Unit unit)
	{
		GameEntityProperty prop = unit.property;
		StringTable.GetPortraitC(m_FaceSprite, prop.CardId);

		emblemSprite.spriteName = StringTable.GetFactionSprite((int)prop.Faction);
		levelLabel.text = string.Format("Lv.{0}", prop.Level);

		EntityID = unit.EntityID;
		PlayerUSN = unit.playerData.usn;

		if (isAlliance)
		{
			// Allied portraits use the 01 frame and others the 02 frame, on both the gauge and its
			// background.
			m_GageBGSprite.spriteName = "Deck_Frame_01";
			m_GageSprite.spriteName = "Deck_Frame_01";
		}
		else
		{
			m_GageBGSprite.spriteName = "Deck_Frame_02";
			m_GageSprite.spriteName = "Deck_Frame_02";
		}

	}


	public void SetWarnning(bool flag)
	{
		m_WarnningTweener.gameObject.SetActive(flag);
	}

	/// <summary>
	/// 경고메세지 안보이게
	/// </summary>
	void InitWarnning()
	{
		m_WarnningTweener.gameObject.SetActive(false);
	}

    // 사망한 용사 비활성화
    public void HeroDeath()
    {
		InitWarnning();

        // Darkens the face with a black overlay at 70% alpha; Update then drives its fill during
        // the revive countdown.
        m_BlackSprite.color = new Color(0, 0, 0, 0.7f);
        m_BlackSprite.gameObject.SetActive(true);
    }

    // 부활한 용사는 다시 활성화
    public void HeroRevive()
    {
        m_BlackSprite.gameObject.SetActive(false);
        m_ReviveTweener.gameObject.SetActive(false);
    }

    /// <summary>
    /// 부활까지 시간 출력
    /// </summary>
    /// <param name="_remainTime">전체 쿨타임</param>
    public void DoStartCoolTimeCountDown(float _remainTime)
    {
        m_CoolTime = _remainTime;
        m_RemainCoolTime = m_CoolTime;
    }

    void Update()
    {
        if (m_CoolTime > 0)
        {
            // The fill ratio runs from 1 down to 0: for a 5 s countdown, 2 s in gives 3 / 5 = 0.6.
            // When it reaches 0 both timers reset, so Update stops working until the next
            // countdown.
            m_RemainCoolTime -= TimerManager.deltaTime;

            float value = Mathf.Max(0, m_RemainCoolTime / m_CoolTime);

            m_BlackSprite.fillAmount = value;

            if (value == 0)
            {
                m_CoolTime = 0;
                m_RemainCoolTime = 0;
            }
        }
    }
}
