/*
 * Displays the upcoming card. SetCardUnit looks up the card's properties from the unit id, fills
 * the portrait, grade, faction back and discounted summon cost, and can start a flip. The flip
 * runs as a scene coroutine that shows the back, plays its tween forward, waits for it to end,
 * then hides the back and plays the face tween. UpdateReduceCost later refreshes the cost from
 * player data and reads cardProperty, so SetCardUnit must run first.
 */
using UnityEngine;
using System.Collections;

public class NextCard : MonoBehaviour
{
    public UISprite faceSprite;
    public UISprite gradeBG;
    public GameObject summonCostRoot;
    public UILabel summonCostLabel;
    public UILabel originSummonCostLabel;
    public UITweener[] reduceUITweeners;

    private int UnitLevelId;
    private CardProperty cardProperty;

    public GameObject m_CardBackObject;
    public UISprite m_CardBackFactionSprite;

    [SerializeField]
    private TweenRotation cardObjectTween;
    [SerializeField]
    private TweenRotation cardBackObjectTween;
    public GameObject m_EffectObject;

    public int UnitId { get { return UnitLevelId; } }

    public void SetCardUnit(int unitId, int reduceCost = 0, bool isOpenCardProcess = true)
    {
        UnitLevelId = unitId;
        // The card id is the unit id without its last two digits, e.g. 12305 gives 123, while
        // UnitId keeps the full value.
        int id = unitId / 100;
        cardProperty = GameBridge.GetCardProperty(id);

        StringTable.GetGradeSprite(gradeBG, (int)cardProperty.GRADE);
        m_CardBackFactionSprite.spriteName = StringTable.GetEraSprite2((int)cardProperty.ERA);
        StringTable.GetPortraitA(faceSprite, id);
        // With the default reduceCost of 0 the label shows the full UNIT_COST.
        summonCostLabel.text = ((int)cardProperty.UNIT_COST - reduceCost).ToString();

        if (isOpenCardProcess)
        {
            StartEffect();
            MainSystem.RunSceneCoroutine(OpenCardProcess());
        }
    }

    public void SetCardBack(bool isActive)
    {
        if (m_CardBackObject != null)
        {
            m_CardBackObject.SetActive(isActive);
        }
    }
    public void SetCardBack()
    {
        SetCardBack(true);
        // Shows the back and plays its tween in reverse, the opposite direction from the opening
        // flip.
        PlayTween(cardBackObjectTween, false);
    }

    public void ShowCost(bool isActive)
    {
        if (summonCostRoot == null) return;
        summonCostRoot.SetActive(isActive);
    }

    public void PlayTween(UITweener target, bool isPlayForward)
    {
        target.ResetToBeginning();
        if (isPlayForward)
        {
            target.PlayForward();
        }
        else
        {
            target.PlayReverse();
        }
    }

    private void StartEffect()
    {
        // Switching the object off and on restarts it, so effects started on enable replay even if
        // it was already active.
        m_EffectObject.SetActive(false);
        m_EffectObject.SetActive(true);
    }

    private IEnumerator OpenCardProcess()
    {
        cardObjectTween.ResetToBeginning();
        SetCardBack(true);
        cardObjectTween.gameObject.SetActive(false);
        PlayTween(cardBackObjectTween, true);
        // Waits on the tween component's enabled flag, relying on the tween turning itself off
        // when it finishes.
        while (cardBackObjectTween.enabled)
        {
            yield return null;
        }
        // Resets the back's rotation before hiding it, so it starts upright the next time it is
        // shown.
        m_CardBackObject.transform.localRotation = Quaternion.identity;
        SetCardBack(false);
        cardObjectTween.gameObject.SetActive(true);
        PlayTween(this.cardObjectTween, true);
    }

    [ContextMenu("Test")]
    public void UpdateReduceCost(bool resetTween)
    {
        int reduceCost = UnitManager.GetPlayerData().GetReduceCost((int)cardProperty.CARD_ID);
        // A zero or negative discount leaves the label as it is, including any discount shown
        // earlier.
        if (0 >= reduceCost) return;

        summonCostLabel.text = ((int)cardProperty.UNIT_COST - reduceCost).ToString();

        if (resetTween)
        {
            originSummonCostLabel.text = cardProperty.UNIT_COST.ToString();
            for (int i = 0, max = reduceUITweeners.Length; i < max; ++i)
            {
                reduceUITweeners[i].ResetToBeginning();
                reduceUITweeners[i].PlayForward();
            }
        }
    }
}
