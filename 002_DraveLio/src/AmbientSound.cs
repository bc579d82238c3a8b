/*
 * Plays the attached AudioSource through AudioManager whenever the object is enabled, and stops it
 * when disabled.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AmbientSound : MonoBehaviour 
{
	AudioSource audio;

	void Awake()
	{
		audio = GetComponent<AudioSource>();
	}

	void OnEnable()
	{
		if (null != audio)
		{
			AudioManager.PlaySFX(audio, AudioLoopType.Previous);
		}
	}

	void OnDisable()
	{
		AudioManager.StopSFX(audio);
	}
}
