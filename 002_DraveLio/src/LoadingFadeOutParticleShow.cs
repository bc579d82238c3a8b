/*
 * Hides the listed particle systems while the loading screen fades out: on enable it subscribes to
 * Loading's fade-out events, records and deactivates each system at the start, and restores each
 * system's recorded active state at the end.
 */
using UnityEngine;

public class LoadingFadeOutParticleShow : MonoBehaviour
{
	[SerializeField]
	protected ParticleSystem[] particles;

	protected bool[] originalShow;

	private void OnEnable()
	{
		if (particles != null)
		{
			originalShow = new bool[particles.Length];
			Loading.fadeOutStart += CallbackFadeOutStart;
			Loading.fadeOutEnd += CallbackFadeOutEnd;
		}
	}

	/// <summary>
	/// Unsubscribes under the same guard that subscribed, so a disabled object gets no callbacks.
	/// </summary>
	private void OnDisable()
	{
		if (particles != null)
		{
			Loading.fadeOutStart -= CallbackFadeOutStart;
			Loading.fadeOutEnd -= CallbackFadeOutEnd;
		}
	}

	private void CallbackFadeOutStart()
	{
		for (int i = 0; i < particles.Length; i++)
		{
			if (!(particles[i] == null))
			{
				originalShow[i] = particles[i].gameObject.activeSelf;
				if (particles[i].gameObject.activeSelf)
				{
					particles[i].gameObject.SetActive(value: false);
				}
				particles[i].Stop();
			}
		}
	}

	private void CallbackFadeOutEnd()
	{
		for (int i = 0; i < particles.Length; i++)
		{
			if (!(particles[i] == null))
			{
				// Systems are returned to their recorded active state but left stopped.
				particles[i].gameObject.SetActive(originalShow[i]);
				particles[i].Stop();
			}
		}
	}
}
