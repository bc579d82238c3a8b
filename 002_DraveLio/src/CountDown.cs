/*
 * Coroutine that counts a UILabel on this object down from the given seconds to 0, one step per
 * second, then hides the object after a further 0.1 seconds.
 */
using UnityEngine;
using System.Collections;
using TordeVia;

public class CountDown : MonoBehaviour
{
	public IEnumerator CountDownStart(int seconds)
	{
		int time = seconds;
		UILabel enableTimer = GetComponent<UILabel>();
		enableTimer.text = time.ToString();

		while (time > 0)
		{
			yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(1));

			enableTimer.text = (--time).ToString();
		}

		yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.1f));

		this.gameObject.SetActive(false);
	}
}
