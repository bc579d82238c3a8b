/*
 * Drives a locked deck slot: it shows the tier needed to unlock the slot, shows a tip toast on
 * click, and plays an unlock sequence that fills a gauge, spins the tier icon and then reveals the
 * card. UpdateUI resets every visual to the locked state, and UpdateSimpleUI trims that down to
 * the tier badge alone. ExcuteUnlockDirection runs the UnlockDirection coroutine and keeps its
 * handle so that Destroy can stop it.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public partial class CardLockItem : MonoBehaviour
{
    [SerializeField]  private GameObject tierGroup;
    [SerializeField]  private UISprite   tierImg;
    [SerializeField]  private UISprite   tierShadowImg;
    [SerializeField]  private TweenRotation   tweenRot;
    [SerializeField]  private GameObject slotObject;
    [SerializeField]  private GameObject gaugeObject;
    [SerializeField]  private GameObject glowEffect;
    [SerializeField]  private UILabel   descLabel;
    [SerializeField]  private UISprite  gaugeImg;
    [SerializeField]  private GameObject  cardBack;
    [SerializeField]  private GameObject  openEffect;
    [SerializeField]  private Collider2D  collider;

    /// <summary>
    /// The tier required to open this slot, set by UpdateUI and returned by GetUnlockTier.
    /// </summary>
    private int unlockTier;

    private Coroutine unlockDirectionProc;

    void Start()
    {
        gaugeImg.fillAmount = 0f;
        openEffect.SetActive(false);
        cardBack.SetActive(true);
    }

    void Destroy()
    {
        // Does nothing when no unlock coroutine handle is stored.
        if(unlockDirectionProc == null)
            return;
        StopCoroutine(unlockDirectionProc);
        unlockDirectionProc = null;
    }

    public void UpdateUI(int _unlockTier)
    {
        unlockTier = _unlockTier;
        tierImg.spriteName = StringTable.GetTierSprite(unlockTier);
        tierShadowImg.spriteName = StringTable.GetTierSprite(unlockTier);
        SetSlotActive(true);
        descLabel.text = string.Format(StringTable.Get("DECK_EMPTY_CARD"), unlockTier);
        SetGaugeActive(true);
        gaugeImg.fillAmount = 0f;
        cardBack.SetActive(true);
        openEffect.SetActive(false);
        tweenRot.enabled = false;
    }

    public void UpdateSimpleUI(int _slot)
    {
        // This local variable shadows the field, and UpdateUI copies it into the field. The tier
        // badge shows for any tier of 0 or more, and the glow, gauge and slot are hidden
        // afterwards.
        int unlockTier = GameBridge.GetUnlockSlotTier(_slot);
        UpdateUI(unlockTier);
        SetActive(true);
        SetActiveTier(unlockTier >= 0);
        SetGlowEffectActive(false);
        SetGaugeActive(false);
        SetSlotActive(false);
    }

    public void SetActive(bool value)
    {
        gameObject.SetActive(value);
        openEffect.SetActive(false);
    }

    public void SetActiveTier(bool value)
    {
        tierGroup.SetActive(value);
    }

    public void SetSlotActive(bool isShow)
    {
        // These optional references are null-checked: each setter skips silently when its object
        // is not assigned.
        if(slotObject == null)
            return;
        slotObject.SetActive(isShow);
    }

    public void SetGaugeActive(bool isShow)
    {
        if(gaugeObject == null)
            return;
        gaugeObject.SetActive(isShow);
    }

    public void SetGlowEffectActive(bool isShow)
    {
        if(glowEffect == null)
            return;
        glowEffect.SetActive(isShow);
    }

    public void SetColliderActive(bool isActive)
    {
        if(collider == null)
            return;
        collider.enabled = isActive;
    }

    public void onClick()
    {
       // Tiers of 0 or less show no toast.
       if(unlockTier > 0)
           MainSystem.ui.main.Popup.CreateToast(string.Format(StringTable.Get("DECK_EMPTY_CARD_TIP") , unlockTier));
    }

    public void PlayEffect()
    {
       // 카드 백 형식으로 쓰는 이펙트라 무조건 껏다가 켜야함..
       openEffect.SetActive(false);
       // Switching the object off and on again reruns its enable logic, which restarts the effect
       // even if it was already active.
       openEffect.SetActive(true);
    }

    public int GetUnlockTier()
    {
        return unlockTier;
    }

    public void ExcuteUnlockDirection()
    {
        unlockDirectionProc = StartCoroutine(UnlockDirection());
    }



    public IEnumerator UnlockDirection()
    {
        descLabel.text = StringTable.Get("DECK_EXPANSION_ING");
        gaugeImg.fillAmount = 0f;
        cardBack.SetActive(true);
        SetActiveTier(true);
        SetGlowEffectActive(true);
        tweenRot.enabled = true;
        tweenRot.ResetToBeginning();
        tweenRot.PlayForward();

        // At 0.35 fill per second of scaled time, the gauge takes about 2.9 s to fill, and a time
        // scale of zero keeps it from advancing.
        while(gaugeImg.fillAmount < 1f)
        {
            gaugeImg.fillAmount += Time.deltaTime * 0.35f;
            yield return null;
        }
        // Once the gauge is full, the open effect replays and every locked-state visual is hidden,
        // including the card back.
        PlayEffect();
        SetActiveTier(false);
        SetGlowEffectActive(false);
        SetSlotActive(false);
        SetGaugeActive(false);
        cardBack.SetActive(false);
    }
}
