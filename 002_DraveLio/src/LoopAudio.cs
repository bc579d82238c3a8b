/*
 * Plays the AudioSource's clip when the component is enabled, after an optional start delay, and
 * stops it when disabled. Clips marked as looping are handed to AudioManager once; others are
 * replayed manually every loop interval until the coroutine is stopped in OnDisable.
 */
using UnityEngine;
using System.Collections;
using TordeVia;

[RequireComponent(typeof(AudioSource))]
public class LoopAudio : MonoBehaviour
{
	private AudioSource audio;

	public float startDelay;
	public float manualLoopTime;

	private SWCoroutine routine;

	void Awake()
	{
		audio = GetComponent<AudioSource>();
	}

	void OnEnable()
	{
		this.routine = SWCoroutineManager.StartSWCoroutine(this, this.PlayCoroutine());
	}

	void OnDisable()
	{
		if(this.routine != null)
		{
			SWCoroutineManager.StopSWCoroutine(this, this.routine);
			this.routine = null;
		}
		audio.Stop();
	}

	public void OnChangeSfxVolume()
	{
		if (audio != null)
		{
			audio.volume = AudioManager.sfxVolume;
		}
	}

	private IEnumerator PlayCoroutine()
	{
		// Without a clip there is nothing to play, so routine is cleared to keep OnDisable from
		// stopping a finished coroutine.
		if (audio.clip == null)
		{
			routine = null;
			yield break;
		}

		yield return SWCoroutineManager.WaitSWCoroutine(this, startDelay);
		// A manualLoopTime of 0 falls back to the clip length, giving back-to-back replays.
		float loop = manualLoopTime == 0 ? audio.clip.length : manualLoopTime;

		if (audio.loop == true)
		{
			AudioManager.PlaySFX(audio, AudioLoopType.Loop);
			routine = null;
			yield break;
		}

		while (true)
		{
			AudioManager.PlaySFX(audio, AudioLoopType.NonLoop);
			yield return SWCoroutineManager.WaitSWCoroutine(this, loop);
		}
	}
}
