/*
 * Jitters this object's local position around the point it held when Begin was called, and End
 * puts it back there.
 */
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using UnityEngine;

public class Shake : MonoBehaviour
{
	Vector3 position;
	SWCoroutine shakeEnumerator;

	public void Begin ()
	{
		// Stopping first restores the rest position, so a repeated Begin captures that point
		// rather than a shaken one.
		End ();

		position = transform.localPosition;
		shakeEnumerator = SWCoroutineManager.StartSWCoroutine (this, ShakeCoroutine ());
	}

	IEnumerator ShakeCoroutine ()
	{
		while (true)
		{
			// Every 0.05 seconds, moves x and y by a random amount in [-5, 5] and leaves z
			// unchanged.
			transform.localPosition = position + new Vector3 (Random.value - 0.5f, Random.value - 0.5f) * 10.0f;
			yield return SWCoroutineManager.WaitSWCoroutine (this, 0.05f);
		}
	}

	public void End ()
	{
		if (shakeEnumerator != null)
		{
			SWCoroutineManager.StopSWCoroutine (this, shakeEnumerator);
			transform.localPosition = position;
			shakeEnumerator = null;
		}
	}
}
