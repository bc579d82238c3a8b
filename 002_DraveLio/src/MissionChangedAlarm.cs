/*
 * Shows an animated banner for a mission's progress change: it slides in, fills a progress bar
 * from the old value to the new one, marks completion, holds, then slides back out. ShowMessage is
 * a coroutine that runs these stages in order, and each stage waits until FinishedTweener sets the
 * shared isFinishedEffect flag. The fill tween's onChanged callback keeps the "n / max" label in
 * step with the bar. Press and drag events from UICamera set isSkip when the user swipes far
 * enough from inside swipeField. A set isSkip cuts the remaining waits short, but the slide-out
 * still plays to the end.
 */
using DG.Tweening;
using TordeVia;
using System.Collections;
using UnityEngine;

public class MissionChangedAlarm : MonoBehaviour
{
	public float AlarmDisplayTime = 1f;

	[SerializeField]
	private TweenFill tweenFill;

	[SerializeField]
	private TweenPosition tweenPos;

	[SerializeField]
	private Vector3 startTweenPos;

	[SerializeField]
	private Vector3 endTweenPos;

	[SerializeField]
	private GameObject effAreaComplete;

	[SerializeField]
	private GameObject effAreaComplete2;

	[SerializeField]
	private Transform changedMissionAlram;

	[SerializeField]
	private UILabel changedMissionText;

	[SerializeField]
	private UILabel changedMissionType;

	[SerializeField]
	private UISprite changedMissionProgress;

	[SerializeField]
	private UILabel changedMissionPercent;

	/// <summary>
	/// Cleared before each tween stage and set by FinishedTweener; the wait loops in ShowMessage
	/// spin until it turns true.
	/// </summary>
	private bool isFinishedEffect;

	[SerializeField]
	private GameObject completeEffet;

	[SerializeField]
	private UITweener[] completeEffectTweener;

	private float curProceed;

	private float prevProceed;

	private float maximum;

	[SerializeField]
	private BoxCollider2D swipeField;

	[SerializeField]
	private float swipeTime = 0.2f;

	[SerializeField]
	private float swipeThreshold = 100f;

	/// <summary>
	/// 1 while the current press began inside swipeField; 0 means drags are ignored for skipping.
	/// </summary>
	private int swipeDir;

	/// <summary>
	/// Reset at the start of each ShowMessage and set by OnFallbackDrag; it is never cleared
	/// mid-run, so a skip during slide-in also cuts the fill stage after one frame.
	/// </summary>
	private bool isSkip;

	[SerializeField]
	private GameObject effAreaTrail;

	[SerializeField]
	private float effAreaEaseTime = 1f;

	[SerializeField]
	private Ease effAreaMoveEaseType = Ease.OutCubic;

	/// <summary>
	/// Hooks the fill label to the fill tween and listens to global press and drag events;
	/// OnDestroy removes the two UICamera handlers.
	/// </summary>
	public void Start()
	{
		tweenFill.onChanged += OnChangedFillAmaount;
		UICamera.onPress += OnFallbackPress;
		UICamera.onDrag += OnFallbackDrag;
	}

	/// <summary>
	/// A null alarm ends the coroutine at once with nothing shown. Progress values are cast to
	/// float so the ratios below are fractional rather than integer division.
	/// </summary>
	public IEnumerator ShowMessage(TopMenuAlert.MissionChanged alarm)
	{
		if (alarm == null)
		{
			yield break;
		}
		isSkip = false;
		completeEffet.SetActive(false);
		prevProceed = (float)alarm.prevProgress;
		maximum = (float)alarm.maximum;
		curProceed = (float)alarm.curProgress;
		string explain = alarm.explain;
		string missionType = alarm.GetMissionType();
		changedMissionText.text = explain;
		changedMissionType.text = missionType;
		changedMissionProgress.fillAmount = prevProceed / maximum;
		// The label is set straight away, because the fill tween's onChanged only runs once that
		// tween plays.
		OnChangedFillAmaount(prevProceed / maximum);
		tweenPos.from = startTweenPos;
		tweenPos.to = endTweenPos;
		tweenPos.ResetToBeginning();
		tweenPos.enabled = true;
		tweenPos.PlayForward();
		isFinishedEffect = false;
		while (!isFinishedEffect)
		{
			yield return null;
			if (isSkip)
			{
				break;
			}
		}
		// Snaps the banner to its end position, so a skip during slide-in still leaves it fully
		// shown.
		changedMissionAlram.localPosition = endTweenPos;
		tweenPos.enabled = false;
		tweenFill.ResetToBeginning();
		tweenFill.from = prevProceed / maximum;
		// The fill target is capped at 1; for example prev 3, cur 7, maximum 5 fills from 0.6 to
		// 1.
		if (curProceed >= maximum)
		{
			tweenFill.to = 1f;
		}
		else
		{
			tweenFill.to = curProceed / maximum;
		}
		tweenFill.enabled = true;
		tweenFill.PlayForward();
		isFinishedEffect = false;
		while (!isFinishedEffect)
		{
			yield return null;
			if (isSkip)
			{
				break;
			}
		}
		// On a skip the final fill, the completion effects and the hold are all left out, and the
		// banner goes straight to sliding out.
		if (!isSkip)
		{
			changedMissionProgress.fillAmount = curProceed / maximum;
			tweenFill.enabled = false;
			if (curProceed >= maximum)
			{
				changedMissionPercent.text = StringTable.Get("BTN_DONE");
				completeEffet.SetActive(true);
				for (int i = 0; i < completeEffectTweener.Length; i++)
				{
					completeEffectTweener[i].ResetToBeginning();
					completeEffectTweener[i].PlayForward();
					completeEffectTweener[i].enabled = true;
				}
				// Where the completion effect is placed depends on the mission group type and on
				// which screen is showing. If neither the lobby nor the left menu is up, no area
				// effect is spawned.
				if (alarm.type == Mission.MissionGroupType.Consumption)
				{
					Lobby lobby = MainSystem.ui.current as Lobby;
					if (lobby != null)
					{
						GameObject obj2 = ResourceManager.Instantiate(effAreaComplete);
						obj2.transform.parent = lobby.GetEventArea();
						obj2.transform.localScale = Vector3.one;
						GraphicsUtil.EffectUtil.Spawn(obj2, Vector3.zero);
					}
					else if (MainSystem.ui.main.Menu != null && MainSystem.ui.main.Menu.IsShowLeftMenu)
					{
						GameObject obj3 = ResourceManager.Instantiate(effAreaComplete);
						obj3.transform.parent = MainSystem.ui.main.Menu.GetMenuArea(GlobalMenuEnum.Lobby);
						obj3.transform.localScale = Vector3.one;
						GraphicsUtil.EffectUtil.Spawn(obj3, Vector3.zero);
					}
					MainSystem.alarm.CheckMenuGuideNews();
				}
				else if (alarm.type == Mission.MissionGroupType.MenuGuide)
				{
					Lobby lobby2 = MainSystem.ui.current as Lobby;
					if (lobby2 != null)
					{
						GameObject obj4 = ResourceManager.Instantiate(effAreaComplete2);
						obj4.transform.parent = lobby2.GetMenuGuideArea();
						obj4.transform.localScale = Vector3.one;
						GraphicsUtil.EffectUtil.Spawn(obj4, Vector3.zero);
					}
					else if (MainSystem.ui.main.Menu != null && MainSystem.ui.main.Menu.IsShowLeftMenu)
					{
						GameObject obj5 = ResourceManager.Instantiate(effAreaComplete);
						obj5.transform.parent = MainSystem.ui.main.Menu.GetMenuArea(GlobalMenuEnum.Lobby);
						obj5.transform.localScale = Vector3.one;
						GraphicsUtil.EffectUtil.Spawn(obj5, Vector3.zero);
					}
					MainSystem.alarm.CheckMenuGuideNews();
				}
				else if (alarm.type != Mission.MissionGroupType.BoardGameDaily && alarm.type != Mission.MissionGroupType.CharacterGallery && MainSystem.ui.main.Menu != null && MainSystem.ui.main.Menu.IsShowLeftMenu)
				{
					GameObject obj6 = ResourceManager.Instantiate(effAreaComplete);
					obj6.transform.parent = MainSystem.ui.main.Menu.GetMenuArea(GlobalMenuEnum.Mission);
					obj6.transform.localScale = Vector3.one;
					GraphicsUtil.EffectUtil.Spawn(obj6, Vector3.zero);
				}
			}
			// The hold is counted down with TimerManager.deltaTime once per frame, so with
			// AlarmDisplayTime 1 it lasts about one second of that timer.
			float waitSeconds = AlarmDisplayTime;
			while (waitSeconds > 0f)
			{
				yield return null;
				waitSeconds -= TimerManager.deltaTime;
				if (isSkip)
				{
					break;
				}
			}
		}
		// Reverses the slide from the end position back to the start to hide the banner.
		tweenPos.from = endTweenPos;
		tweenPos.to = startTweenPos;
		tweenPos.ResetToBeginning();
		tweenPos.enabled = true;
		tweenPos.PlayForward();
		isFinishedEffect = false;
		// This wait does not check isSkip, so the coroutine ends only after FinishedTweener is
		// called for the slide-out.
		while (!isFinishedEffect)
		{
			yield return null;
		}
		yield return null;
	}

	/// <summary>
	/// Nothing in this class calls it; every wait in ShowMessage that isn't skipped depends on it
	/// being invoked from outside.
	/// </summary>
	public void FinishedTweener()
	{
		isFinishedEffect = true;
	}

	/// <summary>
	/// Turns a fill ratio back into a rounded count against maximum. For example, 0.47 with maximum
	/// 10 gives (int)(4.7 + 0.5) = 5, shown as "5 / 10". Once the count reaches maximum, the
	/// "BTN_DONE" string is shown instead.
	/// </summary>
	public void OnChangedFillAmaount(float value)
	{
		string arg = "{0} / {1}";
		int num = (int)(value * maximum + 0.5);
		if ((float)num >= maximum)
		{
			changedMissionPercent.text = StringTable.Get("BTN_DONE");
		}
		else
		{
			changedMissionPercent.text = string.Format(arg, num, maximum);
		}
	}

	/// <summary>
	/// A drag older than swipeTime cancels the swipe. Otherwise the total movement since the press
	/// is measured, and vertical travel above swipeThreshold (100 by default) in the swipeDir
	/// direction sets isSkip.
	/// </summary>
	public void OnFallbackDrag(GameObject _object, Vector2 _delta)
	{
		if (UICamera.currentTouch.deltaTime > swipeTime)
		{
			swipeDir = 0;
		}
		if (swipeDir != 0)
		{
			_delta = UICamera.currentTouch.totalDelta;
			if ((float)swipeDir * _delta.y > swipeThreshold)
			{
				isSkip = true;
			}
		}
	}

	/// <summary>
	/// Press events are handled only while no popup is open, so touches on popups never start a
	/// swipe.
	/// </summary>
	private void OnFallbackPress(GameObject _object, bool _isPressed)
	{
		if (MainSystem.ui.main.Popup.IsEmpty)
		{
			OnFallbackPress(_isPressed);
		}
	}

	/// <summary>
	/// Every press or release clears swipeDir. Only a press whose touch position, converted to
	/// world space, lies inside swipeField arms a swipe.
	/// </summary>
	public void OnFallbackPress(bool _isPressed)
	{
		swipeDir = 0;
		if (!_isPressed)
		{
			return;
		}
		Vector2 vector = UICamera.currentTouch.pos;
		vector = UICamera.currentCamera.ScreenToWorldPoint(vector);
		if (swipeField.OverlapPoint(vector))
		{
			swipeDir = 1;
		}
	}

	/// <summary>
	/// Stops the coroutines started through Unity and through SWCoroutineManager, so no running
	/// ShowMessage outlives the object.
	/// </summary>
	public void OnDestroy()
	{
		UICamera.onPress -= OnFallbackPress;
		UICamera.onDrag -= OnFallbackDrag;
		StopAllCoroutines();
		SWCoroutineManager.StopAllSWCoroutines(this);
	}
}
