/*
 * Drives a hero portrait card. SetHeroUI fills the portrait, emblem and level from the player
 * unit's property, and HpValue feeds the HP bar. HeroDeath covers the card with a 70% opaque black
 * sprite, and HeroRevive hides that overlay and the revive effect. DoStartCoolTimeCountDown starts
 * a countdown that Update turns into the overlay's fill amount, shrinking it from 1 toward 0.
 * DoEndCoolTimeEffect refills the overlay and plays the revive tween.
 */
using UnityEngine;


public class HeroCard : MonoBehaviour {

    [SerializeField]
    private UISprite[] backgroundSprite;

    [SerializeField]
    private UISprite emblemSprite;

    [SerializeField]
    private UILabel levelLabel;

    [SerializeField]
    private UIProgressBar hpSlider;

    [SerializeField]
    private UISprite m_BlackSprite;

    [SerializeField]
    private UISprite m_FaceSprite;

    [SerializeField]
    private UITweener m_ReviveTweener;

    [SerializeField]
    private UITweener m_WarnningTweener;

    // 쿨타임
    private float m_CoolTime = 0f;
    /// <summary>
    /// Seconds left in the countdown; m_CoolTime holds its full length, and zero in m_CoolTime
    /// means no countdown is running.
    /// </summary>
    private float m_RemainCoolTime = 0f;

    public float HpValue
    {
        set { hpSlider.value = value; }
    }

    // Use this for initialization
    void Start()
    {
        // Starts in the alive look, with no overlay, no revive effect and no warning.
        HeroRevive();
        InitWarnning();
    }

    public void SetHeroUI()
    {
        GameEntityProperty prop = UnitManager.GetPlayerUnit().property;

        StringTable.GetPortraitA(m_FaceSprite, prop.CardId);
        emblemSprite.spriteName = prop.Faction.ToString();
        levelLabel.text = StringTable.GetLevel(prop.Level);
    }

    public void SetWarnning(bool flag)
    {
        m_WarnningTweener.gameObject.SetActive(flag);
    }        

    private void InitWarnning()
    {
        m_WarnningTweener.gameObject.SetActive(false);
    }

    public void HeroDeath()
    {
        InitWarnning();

        m_BlackSprite.color = new Color(0f, 0f, 0f, 0.7f);
        m_BlackSprite.gameObject.SetActive(true);
    }

    public void HeroRevive()
    {
        m_BlackSprite.gameObject.SetActive(false);
        m_ReviveTweener.gameObject.SetActive(false);
    }

    public void DoStartCoolTimeCountDown(float _remainTime)
    {
        m_CoolTime = _remainTime;
        m_RemainCoolTime = m_CoolTime;
    }

    public void DoEndCoolTimeEffect()
    {
        m_ReviveTweener.gameObject.SetActive(true);        
        
        m_BlackSprite.fillAmount = 1f;
        m_ReviveTweener.ResetToBeginning();
        m_ReviveTweener.PlayForward();
    }

    void Update()
    {
        // The zero check also keeps the division below from dividing by zero.
        if (m_CoolTime > 0f)
        {
            m_RemainCoolTime -= TimerManager.deltaTime;
            // Fill is the remaining share clamped at 0: a 10 s cooldown with 2.5 s left gives
            // 0.25, and once time runs out it stays at 0.
            float Acheive = Mathf.Max(0f, m_RemainCoolTime / m_CoolTime);
            m_BlackSprite.fillAmount = Acheive;
            // At zero the countdown stops, so later frames leave the fill alone.
            if (Acheive == 0f)
            {
                m_CoolTime = 0f;
                m_RemainCoolTime = 0f;
            }
        }
    }
}
