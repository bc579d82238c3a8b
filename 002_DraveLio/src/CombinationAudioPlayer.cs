/*
 * Loops a base clip and, once per interval, plays a one-shot clip from audioClips on the same
 * AudioSource. Awake sets the interval length once and starts the loop. Update turns elapsed time
 * into an interval count and plays a new clip when that count goes up.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class CombinationAudioPlayer : MonoBehaviour
{
	private AudioSource audioSource = null;

	public enum ChoiceType
	{
		Sequence,
		Random
	}

	public enum IntervalType
	{
		LoopCount,
		Time
	}

	/// <summary>
	/// audioclip 선택 순서.
	/// 순차적으로 순서대로 리스트에 들어있는 audio를 재생하거나
	/// 임의로 섞어서 재생.
	/// </summary>
	public ChoiceType choiceType = ChoiceType.Random;

	/// <summary>
	/// loop간격.
	/// LoopCount : 특정 횟수마다 오디오를 바꿔서 재생함.
	/// Time : 특정 초 마다 오디오를 바꿔서 재생함.
	/// </summary>
	public IntervalType intervalType;

	public AudioClip audioClip;

	public int playLoopInterval = 1;
	public float playTimeInterval = 1f;

	public List<AudioClip> audioClips = new List<AudioClip>();

	private float intervalTime = 0f;

	void Awake()
	{
		switch (intervalType)
		{
			case IntervalType.LoopCount:
				// The interval is measured in lengths of audioClip: a 2-second clip with
				// playLoopInterval 3 gives 6 seconds. It is computed once, so later changes to
				// these fields have no effect.
				intervalTime = audioClip.length * (float)playLoopInterval;
				break;
			case IntervalType.Time:
				intervalTime = playTimeInterval;
				break;
			default:
				intervalTime = 1f;
				break;
		}
		audioSource = GetComponent<AudioSource>();
		if (audioSource == null)
		{
			Debug.LogError("[CombinationAudioPlayer] this component need Audio Source component");
		}
		else
		{
			audioSource.volume = AudioManager.sfxVolume;
			AudioManager.PlaySFX(audioSource, this.audioClip, AudioLoopType.Loop);
			startTime = Time.time;
		}
	}

	private float startTime = 0f;
	private int loopCount = 0;

	void Update()
	{
		if (audioSource == null || audioClips.Count <= 0
			|| playLoopInterval <= 0 || playTimeInterval <= 0f)
		{
			return;
		}

		// With intervalTime 6 and 13 seconds elapsed, the count is 2. Only one clip starts per
		// frame, even if several intervals have passed.
		int currentLoopCount = (int)((Time.time - startTime) / intervalTime);

		if (currentLoopCount > loopCount)
		{
			int targetIndex = 0;
			switch (choiceType)
			{
				case ChoiceType.Sequence:
					// The first interval gives count 1, so with 3 clips the order is index 1, 2,
					// 0, 1, and so on.
					targetIndex = currentLoopCount % audioClips.Count;
					break;
				case ChoiceType.Random:
					targetIndex = Random.Range(0, audioClips.Count);
					break;
				default:
					targetIndex = 0;
					break;
			}
			targetIndex = Mathf.Max(0, Mathf.Min(targetIndex, audioClips.Count - 1));
			AudioManager.PlaySFX(audioSource, audioClips[targetIndex], AudioLoopType.NonLoop);
			loopCount = currentLoopCount;
		}
	}

	void OnDestroy()
	{
		if (audioSource)
		{
			AudioManager.StopSFX(audioSource);
		}
	}
}
