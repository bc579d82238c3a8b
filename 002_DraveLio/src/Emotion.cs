/*
 * Shows one emote bubble with a portrait and either an emote sprite or localized text, then fades
 * it out. Init resets all three tweens, starts the fade-in and launches LifeProc, which after the
 * given delay enables the slide and fade-out tweens; Disable skips the wait by stopping LifeProc
 * and enabling them at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Emotion : MonoBehaviour
{
    public UISprite  FaceIcon;
    public UISprite  EmotionIcon;
    public UILabel   EmotionText;

    public TweenAlpha EnableAlphaTween;
    public TweenPosition DisablePosTween;
    public TweenAlpha DisableAlphaTween;

    Coroutine LifeTimeEnumerator;
    float delayTime;

    public void clear()
    {
        Disable();
    }

    /// <summary>
    /// type 1 selects the sprite and uses param as its sprite name; any other type treats param as
    /// a StringTable key.
    /// </summary>
    public void Init(int face, int type, string param, float delay, Color color)
    {
        delayTime                       = delay;

        EnableAlphaTween.ResetToBeginning();
        this.EnableAlphaTween.enabled   = true;
        DisablePosTween.ResetToBeginning();
        this.DisablePosTween.enabled    = false;
        DisableAlphaTween.ResetToBeginning();
        this.DisableAlphaTween.enabled  = false;

        // delayTime must be set before this, because LifeProc reads it as soon as it starts.
        LifeTimeEnumerator              = StartCoroutine(LifeProc());

        StringTable.GetPortraitB(FaceIcon, face);

        FaceIcon.color = color;

        if (type == 1)
        {
            EmotionIcon.gameObject.SetActive(true);
            EmotionText.gameObject.SetActive(false);
            EmotionIcon.spriteName = param;
        }
        else
        {
            EmotionIcon.gameObject.SetActive(false);
            EmotionText.gameObject.SetActive(true);
            EmotionText.text = StringTable.Get(param);
        }
    }

    public IEnumerator LifeProc()
    {
        yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(delayTime));
        this.DisablePosTween.enabled    = true;
        this.DisableAlphaTween.enabled  = true;
    }

    /// <summary>
    /// With no running coroutine, this only starts the fade-out tweens.
    /// </summary>
    public void Disable()
    {
        if (LifeTimeEnumerator != null)
        {
            StopCoroutine(LifeTimeEnumerator);
        }

        LifeTimeEnumerator              = null;
        this.DisablePosTween.enabled    = true;
        this.DisableAlphaTween.enabled  = true;
    }
}
