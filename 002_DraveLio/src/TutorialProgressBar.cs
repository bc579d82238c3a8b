/*
 * Shows a tutorial step indicator made of three parts: a label for the step, a portrait tweened to
 * the step's marker, and a fill sprite that grows between step fractions while the root widget
 * fades in. ChangeStep and HideStep each stop any running fade coroutine before starting a new
 * one, so only one fade runs at a time. FadeEnumerator is cleared when a fade ends.
 */
using TordeVia;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialProgressBar: MonoBehaviour
{
	private int currentStep;
	public List<Transform> steps;
	public Transform portrait;
	public TweenPosition StepChange;
	public UISprite fadeSprite;
	public float faidInDuration = 2f;
	private Coroutine FadeEnumerator;
	public GameObject root;
	public UIWidget rootWidget;
	public UILabel expline;
	public UILabel title;
	public UISprite floawSprite;
	private float startPersent;
	private float endPersent;
	public void ChangeStep(int step, bool isLast)
	{
		if (step >= this.steps.Count)
		{
			return;
		}
		// When isLast is true, the root is not activated here and the portrait tween is left
		// untouched.
		if (!isLast)
		{
			this.root.SetActive(true);
		}
		// Fractions are step over (steps.Count - 1): with 5 steps, step 2 gives start 0.5 and end
		// 0.75. For step 0, startPersent keeps its previous value, which is 0 until it is first
		// set.
		if (step != 0)
		{
			this.startPersent = (float)step / ((float)this.steps.Count - 1f);
		}
		this.endPersent = (float)(step + 1) / ((float)this.steps.Count - 1f);
		this.fadeSprite.gameObject.SetActive(true);
		this.expline.gameObject.SetActive(true);
		// The key uses a 1-based, zero-padded step number, so step 0 looks up TUTO_IN_STEP_01.
		this.expline.text = StringTable.Get(string.Format("TUTO_IN_STEP_{0}", (step + 1).ToString("00")));
		if (this.FadeEnumerator != null)
		{
			base.StopCoroutine(this.FadeEnumerator);
		}
		this.FadeEnumerator = base.StartCoroutine(this.FadeInRoutine(step, isLast));
	}
	public void HideStep()
	{
		if (this.FadeEnumerator != null)
		{
			base.StopCoroutine(this.FadeEnumerator);
		}
		this.FadeEnumerator = base.StartCoroutine(this.FadeOutRoutine());
	}
	public IEnumerator FadeInRoutine(int step, bool isLast)
	{
		yield return null;
		if (!isLast)
		{
			this.StepChange.@from = this.portrait.localPosition;
			this.StepChange.to = this.steps[step].localPosition;
			this.StepChange.ResetToBeginning();
			this.StepChange.enabled = true;
			this.StepChange.duration = this.faidInDuration;
		}
		float alpha = 0f;
		float currentTime = 0f;
		float currentDelta = 0f;
		this.fadeSprite.alpha = 1f;
		do
		{
			// Advances in 0.01-second waits, so with faidInDuration 2 the loop runs about 200
			// times. Alpha is clamped at 1, and the final values are set exactly after the loop.
			yield return base.StartCoroutine(SWCoroutineManager.WaitForSeconds(0.01f));
			currentTime += 0.01f;
			alpha = currentTime / this.faidInDuration;
			alpha = Mathf.Min(1f, alpha);
			this.rootWidget.alpha = alpha;
			currentDelta = (this.endPersent - this.startPersent) * alpha;
			this.floawSprite.fillAmount = currentDelta + this.startPersent;
		}
		while (currentTime < this.faidInDuration);
		this.rootWidget.alpha = 1f;
		this.floawSprite.fillAmount = this.endPersent;
		this.FadeEnumerator = null;
		yield break;
	}
	public IEnumerator FadeOutRoutine()
	{
		yield return null;
		float alpha = 1f;
		float currentTime = 0f;
		do
		{
			yield return base.StartCoroutine(SWCoroutineManager.WaitForSeconds(0.01f));
			currentTime += 0.01f;
			// Mirrors the fade-in, counting alpha down from 1 and clamping it at 0. The fill
			// amount is left where it was.
			alpha = 1f - currentTime / this.faidInDuration;
			alpha = Mathf.Max(0f, alpha);
			this.rootWidget.alpha = alpha;
		}
		while (currentTime < this.faidInDuration);
		this.rootWidget.alpha = 0f;
		this.fadeSprite.gameObject.SetActive(false);
		this.expline.gameObject.SetActive(false);
		this.FadeEnumerator = null;
		yield break;
	}
}
