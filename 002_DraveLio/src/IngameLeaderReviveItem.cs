/*
 * One leader revive card. SetAlarm fills in the portrait and team color, then starts a coroutine
 * that counts down the time left, updates the label and the radial fill, and pulses the tweens on
 * each new second. It plays the countdown sound only for the player's own leader and hides the
 * card when time runs out.
 */
using System.Collections;
using TordeVia;
using UnityEngine;

public class IngameLeaderReviveItem : MonoBehaviour
{
	[SerializeField]
	private UILabel CountDown;

	[SerializeField]
	private UISprite LeaderSprite;

	[SerializeField]
	private AudioClip CountdownSound;

	[SerializeField]
	private UISprite TeamColor;

	[SerializeField]
	private TweenScale tweenScale;

	[SerializeField]
	private TweenAlpha tweenAlpha;

	/// <summary>
	/// Time left when the alarm was set; it is the denominator of the fill ratio.
	/// </summary>
	private float RemainCountdown;

	private int entityId;

	public int EntityId => entityId;

	public void SetAlarm(Unit unit, int CardId, int FriendOrFoe)
	{
		if (!(unit == null))
		{
			float num = (float)unit.reviveEndRealTime - Time.realtimeSinceStartup;
			// Only revives more than a second away are shown, but entityId is recorded either way.
			if ((double)num > 1.0)
			{
				RemainCountdown = num;
				CountDown.text = ((int)num).ToString();
				StringTable.GetPortraitC(LeaderSprite, CardId);
				base.gameObject.SetActive(value: true);
				SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
				switch (FriendOrFoe)
				{
				case 0:
					TeamColor.color = singleModeGame.preset.MinimapSquadMy;
					break;
				case 1:
					TeamColor.color = singleModeGame.preset.MinimapSquadAlliance;
					break;
				case 2:
					TeamColor.color = singleModeGame.preset.MinimapEnemy;
					break;
				}
				TeamColor.fillAmount = 1f;
				// Stops any earlier countdown so a reused card runs only one.
				SWCoroutineManager.StopAllSWCoroutines(this);
				SWCoroutineManager.StartSWCoroutine(this, StartCountDown(unit, FriendOrFoe == 0));
			}
			entityId = ((unit != null) ? unit.EntityID : 0);
		}
	}

	private IEnumerator StartCountDown(Unit unit, bool Myself)
	{
		float RemainTime = (float)unit.reviveEndRealTime - Time.realtimeSinceStartup;
		if (Myself && CountdownSound != null && (double)RemainTime >= 1.0)
		{
			AudioManager.PlaySFX2D(CountdownSound, AudioLoopType.NonLoop);
		}
		int prevPlaySoundSec = 0;
		tweenScale.ResetToBeginning();
		tweenScale.PlayForward();
		tweenAlpha.ResetToBeginning();
		tweenAlpha.PlayForward();
		while (RemainTime > 0f)
		{
			// Counts down by TimerManager.deltaTime and does not recheck reviveEndRealTime.
			RemainTime -= TimerManager.deltaTime;
			yield return null;
			// Rounded up, so 2.3 seconds shows 3.
			int sec = (int)Mathf.Ceil(RemainTime);
			CountDown.text = sec.ToString();
			// For example, 4 of 8 seconds left gives a fill of 0.5.
			TeamColor.fillAmount = RemainTime / RemainCountdown;
			if (prevPlaySoundSec != sec)
			{
				tweenScale.ResetToBeginning();
				tweenScale.PlayForward();
				tweenAlpha.ResetToBeginning();
				tweenAlpha.PlayForward();
				prevPlaySoundSec = sec;
				if (Myself && CountdownSound != null && (double)sec >= 1.0)
				{
					AudioManager.PlaySFX2D(CountdownSound, AudioLoopType.NonLoop);
				}
			}
		}
		if (RemainTime <= 0f)
		{
			base.gameObject.SetActive(value: false);
		}
	}

	public void StopCountDown()
	{
		SWCoroutineManager.StopAllSWCoroutines(this);
		// Reset so the alarm's same-unit check no longer matches this card.
		entityId = 0;
	}
}
