/*
 * Shows the arcade run result panel. UpdateUI reads the current win and loss counts from the
 * user's arcade state, or from locally stored keys when no state is found. It then fills the
 * labels and defeat marks and places one reward item for the current count, plus a second item for
 * the next count on a win. UpdateUI only sets isInit and advances the counts. The next Update
 * starts the win or lose presentation coroutine once, which animates the change to those
 * already-advanced counts.
 */
using static Arcade;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class IngameResult_ArcadeReward : MonoBehaviour
{
	/// <summary>
	/// Horizontal local offset of the second reward item under the pivot, which is only created
	/// when the match is won.
	/// </summary>
	[SerializeField]
	private float padding = 1000f;

	[SerializeField]
	private UILabel labelChallengeType;

	[SerializeField]
	private UILabel labelWin;

	[SerializeField]
	private UILabel labelRound;

	[SerializeField]
	private GameObject[] defeatMark;

	[SerializeField]
	private GameObject winEffectEffect;

	[SerializeField]
	private GameObject defeaftEffect;

	[SerializeField]
	private AudioClip winSe;

	[SerializeField]
	private AudioClip loseSe;

	[SerializeField]
	private IngameResult_ArcadeRewardItem rewardItemPrefab;

	[SerializeField]
	private GameObject pivot;

	private bool isInit;

	private bool isWin;

	private TeamType winTeam = TeamType.Unknown;

	/// <summary>
	/// Both counts start at -1 and are reset to 0 by UpdateUI; after it runs they hold the
	/// post-match values that Update passes to the coroutines.
	/// </summary>
	private int winCount = -1;

	private int loseCount = -1;

	private void Start()
	{
		// The round label shows a fixed denominator of five.
		labelRound.text = $"/{5}";
	}

	private void Update()
	{
		// isInit acts as a one-shot trigger cleared on the first frame after UpdateUI, so each
		// call starts at most one presentation, and a Neutral winner starts none.
		if (isInit)
		{
			if (winTeam != TeamType.Neutral)
			{
				if (isWin)
				{
					StartCoroutine(Present_Win(winCount));
				}
				else
				{
					StartCoroutine(Present_Lose(loseCount));
				}
			}
			isInit = false;
		}
	}

	private void OnDestroy()
	{
	}

	public void UpdateUI(bool _isWin, TeamType _winTeam)
	{
		isInit = true;
		isWin = _isWin;
		winTeam = _winTeam;
		winCount = 0;
		loseCount = 0;
		int modeState = 0;
		int modeTier = 0;
		int isChallenge = 0;
		bool flag = false;
		// Server state is used only when both lists are non-empty and a state exists for the
		// current level mode; flag records that, otherwise the DraveLioDK keys supply every value
		// with 0 as default.
		if (MainSystem.user.arcade.stateDatas.Count > 0 && MainSystem.user.arcade.modeDatas.Count > 0)
		{
			ArcadeData.StateData stateData = MainSystem.user.arcade.GetStateData((ModeType)MainSystem.level.mode);
			if (stateData != null)
			{
				ArcadeData.ModeData modeData = MainSystem.user.arcade.GetModeData(stateData.uniqueId);
				flag = true;
				winCount = stateData.winCount;
				loseCount = stateData.loseCount;
				// A non-zero isChallenge picks the challenge reward id, otherwise the normal one.
				modeState = (((int)stateData.isChallenge != 0) ? modeData.challengeReward : modeData.normalReward);
				modeTier = stateData.userTier;
				isChallenge = stateData.isChallenge.Value;
			}
		}
		if (!flag)
		{
			winCount = DraveLioDK.GetInt("Arcade.Win", 0);
			loseCount = DraveLioDK.GetInt("Arcade.Lose", 0);
			modeState = DraveLioDK.GetInt("Arcade.RewardId", 0);
			modeTier = DraveLioDK.GetInt("Arcade.UserTier", 0);
			isChallenge = DraveLioDK.GetInt("Arcade.IsChallenge", 0);
		}
		labelChallengeType.text = StringTable.Get((isChallenge == 0) ? "ARCADE_REWARD_NORMAL" : "ARCADE_REWARD_CHALLENGE");
		labelWin.text = $"{winCount}";
		// Marks are lit for pre-match losses only: with loseCount 1 just defeatMark[0] is visible,
		// and the new loss is revealed later by Present_Lose.
		for (int i = 0; i < defeatMark.Length; i++)
		{
			defeatMark[i].GetComponent<UISprite>().alpha = ((loseCount > i) ? 1f : 0f);
		}
		// The first item describes the rewards for the pre-match win count.
		IngameResult_ArcadeRewardItem component = ResourceManager.Instantiate(rewardItemPrefab);
		component.transform.parent = pivot.transform;
		component.transform.localScale = Vector3.one;
		component.transform.localPosition = Vector3.zero;
		component.UpdateUI(modeState, winCount, modeTier);
		// On a win the count is advanced before the second item is built, so with 2 prior wins the
		// items show counts 2 and 3; the pivot's position tween is then replayed from its
		// beginning.
		if (isWin)
		{
			winCount++;
			IngameResult_ArcadeRewardItem component2 = ResourceManager.Instantiate(rewardItemPrefab);
			component2.transform.parent = pivot.transform;
			component2.transform.localScale = Vector3.one;
			component2.transform.localPosition = new Vector3(padding, 0f, 0f);
			component2.UpdateUI(modeState, winCount, modeTier);
			TweenPosition component3 = pivot.GetComponent<TweenPosition>();
			component3.ResetToBeginning();
			component3.PlayForward();
		}
		else
		{
			// Advancing the field here makes Update pass the post-match loss count to
			// Present_Lose.
			loseCount++;
		}
	}

	private IEnumerator Present_Win(int _winCount)
	{
		// Waits 1.75 s and pulses the win label scale. After another 0.4 s it plays the sound and
		// attaches the effect to the label, and only then does it show the new count.
		yield return new WaitForSeconds(1.75f);
		TweenScale ts = labelWin.GetComponent<TweenScale>();
		if ((bool)ts)
		{
			ts.ResetToBeginning();
			ts.PlayForward();
		}
		yield return new WaitForSeconds(0.4f);
		AudioManager.PlaySFX2D(winSe, AudioLoopType.NonLoop);
		GameObject effect = UnityEngine.Object.Instantiate(winEffectEffect);
		if (effect != null)
		{
			effect.transform.parent = labelWin.transform;
			effect.transform.localPosition = new Vector3(-7.5f, 0f, 0f);
			effect.transform.localScale = Vector3.one;
		}
		labelWin.text = $"{_winCount}";
		yield return null;
	}

	private IEnumerator Present_Lose(int _loseCount)
	{
		yield return new WaitForSeconds(1f);
		// The newest loss maps to mark index count-1, so with 2 losses mark 1 animates; counts
		// outside the array skip the mark and effect but still play the sound.
		int num = _loseCount - 1;
		if (0 <= num && num < defeatMark.Length)
		{
			defeatMark[num].GetComponent<UITweenerStarter>().PlayTween();
			yield return new WaitForSeconds(0.75f);
			GameObject effect = UnityEngine.Object.Instantiate(defeaftEffect);
			if ((bool)effect)
			{
				effect.transform.parent = defeatMark[num].transform;
				effect.transform.localPosition = Vector3.zero;
				effect.transform.localScale = Vector3.one;
			}
		}
		yield return new WaitForSeconds(0.4f);
		AudioManager.PlaySFX2D(loseSe, AudioLoopType.NonLoop);
		yield return null;
	}
}
