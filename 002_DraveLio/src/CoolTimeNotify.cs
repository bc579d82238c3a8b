/*
 * Keeps the UIButton on this object and offers two methods that each start a coroutine waiting the
 * given seconds through SWCoroutineManager; both coroutines end once the wait completes.
 */
using UnityEngine;
using System.Collections;
using TordeVia;

public class CoolTimeNotify : MonoBehaviour
{
	UIButton button;

	// Use this for initialization
	void Start()
	{
		button = GetComponent<UIButton>();
	}

	void OnClick()
	{

	}

	public void ResetCooltime(float time)
	{
		StartCoroutine(ActivateCoolTime(time));
	}

	public void AlarmFinishSkill(float time)
	{
		StartCoroutine(WaitTime(time));
	}

	IEnumerator ActivateCoolTime(float time)
	{
		yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(time));
	}

	IEnumerator WaitTime(float sec)
	{
		yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(sec));
	}
}
