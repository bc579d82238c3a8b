/*
 * Shows which tier a shop slot unlocks and up to two card grades for it, and plays the unlock
 * animation. UpdateUI reads the tier and grade list from ShopData; a tier of -1 leaves the labels
 * untouched and only activates the object. OpenEvent starts a coroutine that locks camera events,
 * fills a gauge, spawns an effect, releases the lock and calls the callback. The
 * isCameraEventLocked flag is shared with OnDisable, so the lock is released if the routine is
 * stopped before it finishes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ProductCard_TierInfo : MonoBehaviour
{
    [SerializeField]
    private UISprite tierIcon;
    [SerializeField]
    private UILabel tierLabel;
    [SerializeField]
    private UITable cardGradeTable;
    /// <summary>
    /// Indexes 0 and 1 are used, so both arrays need at least two entries.
    /// </summary>
    [SerializeField]
    private UISprite[] cardGradeSprite;
    [SerializeField]
    private UILabel[] cardGradeLabel;

    [SerializeField]
    private GameObject unlockGaugeObject;
    [SerializeField]
    private UISprite unlockGaugeImg;
    [SerializeField]
    private UITweener openTweener;
    [SerializeField]
    private Transform openEffectParent;
    [SerializeField]
    private GameObject openEffectPrefab;

    /// <summary>
    /// True only while OpenEventRoutine holds the DisableCameraEventScope lock.
    /// </summary>
    private bool isCameraEventLocked;

    public void UpdateUI(int _slotNo)
    {	
        int openTier = ShopData.GetOpenTierInSlot(_slotNo);
        if (openTier != -1)
        {
            tierIcon.spriteName = StringTable.GetTierSprite(openTier);
            tierLabel.text = string.Format(StringTable.Get("DECK_CARD_UNLOCK"), openTier);

            List<CardGradeEnum> cardGradeList = ShopData.GetCardGradeInSlot(_slotNo);
            int cardGradeCount = cardGradeList.Count;
            // A grade sprite with no matching list entry is hidden; entries past the second are
            // not shown.
            if (cardGradeCount > 0)
            {
                UpdateCardGradeObject(0, (int)cardGradeList[0]);
            }
            else
            {
                cardGradeSprite[0].gameObject.SetActive(false);
            }

            if (cardGradeCount > 1)
            {
                UpdateCardGradeObject(1, (int)cardGradeList[1]);
            }
            else
            {
                cardGradeSprite[1].gameObject.SetActive(false);
            }
            

            // Repositions the table after sprites are hidden so the visible grades close up.
            if (null != cardGradeTable)
                cardGradeTable.Reposition();
        }

        gameObject.SetActive(true);
    }

    void UpdateCardGradeObject(int index, int _grade)
    {
        // Sprite and label both take the grade's basic color from the config.
        cardGradeSprite[index].spriteName = StringTable.GetGradeIconSprite(_grade);
        cardGradeLabel[index].text = StringTable.GetGrade(_grade);
        cardGradeSprite[index].color = MainSystem.config.GetGradeColor(_grade).Basic;
        cardGradeLabel[index].text = StringTable.GetGrade(_grade);
        cardGradeLabel[index].color = MainSystem.config.GetGradeColor(_grade).Basic;
    }

    public void OpenEvent(System.Action _onFinish)
    {
        StartCoroutine(OpenEventRoutine(_onFinish));
    }

    IEnumerator OpenEventRoutine(System.Action _onFinish)
    {
        DisableCameraEventScope.Lock();
        isCameraEventLocked = true;

        openTweener.PlayForward();
        unlockGaugeObject.SetActive(true);

        // At 0.35 per second, a gauge starting empty takes about 2.9 seconds to fill. A gauge that
        // is already full skips the loop.
        while(unlockGaugeImg.fillAmount < 1)
        {
            unlockGaugeImg.fillAmount += Time.deltaTime * 0.35f;
            yield return null;
        }

        GameObject openEffect = ResourceManager.Instantiate(openEffectPrefab);
        openEffect.transform.parent = openEffectParent;
        openEffect.transform.localPosition = Vector3.zero;
        openEffect.transform.localScale = Vector3.one;

        openEffectParent.gameObject.SetActive(true);

        // The lock is released and the callback runs before the 3 second wait, so input returns
        // while the effect still plays.
        isCameraEventLocked = false;
        DisableCameraEventScope.Release();

        if (_onFinish != null)
            _onFinish();
        
        yield return new WaitForSeconds(3.0f);

        // The null check covers the effect being destroyed elsewhere during the wait.
        if (openEffect != null)
            Destroy(openEffect);
    }

    void OnDisable()
    {
        // Hiding or destroying the card stops the routine before it releases its lock.
        if (isCameraEventLocked)
        {
            isCameraEventLocked = false;
            DisableCameraEventScope.Release();
        }
    }
}
