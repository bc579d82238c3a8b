/*
 * Plays the logo sound and enables the sprite animation, then raises OnFinished after a fixed
 * three-second wait, not tied to the animation's length.
 */
using System;
using UnityEngine;
using System.Collections;

public class FenretoLogo : MonoBehaviour
{
	public UISpriteAnimation sprAni;
	public AudioClip logoSound;

	public event Action OnFinished;

	public void Play()
	{
		AudioManager.PlaySFX2D(logoSound, AudioLoopType.NonLoop);
		sprAni.enabled = true;
		StartCoroutine(OnPlayAnimation());
	}

	private IEnumerator OnPlayAnimation()
	{
		yield return StartCoroutine
		(TordeVia.SWCoroutineManager.WaitForSeconds(3f));
		// Skips raising the event when nothing has subscribed.
		if (OnFinished != null)
		{
			OnFinished();
		}
	}
}
