/*
 * Shows a ranking badge whose colors come from the grade band containing the rank. The badge is
 * hidden outside minRank..maxRank. UpdateChangeRankUI picks how a rank change is shown: a plain
 * refresh, a delayed fade-in, hiding, or a two-stage coroutine that tweens the old rank out and
 * the new one in. While that coroutine runs, isRestrictTable stops the parent UITable from being
 * repositioned.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TopRankingUI : MonoBehaviour
{
	/// <summary>
	/// An inclusive rank range min..max and the sprite colors used for ranks inside it.
	/// </summary>
	[System.Serializable]
	public struct TopRank_GradeInfo
	{
		public int min;
		public int max;
		public Color basicColor;
		public Color gradientTop;
		public Color gradientBottom;
	}

	[SerializeField]
	private int minRank;
	[SerializeField]
	private int maxRank;

	[SerializeField]
	private TopRank_GradeInfo[] gradeInfo;

	[SerializeField]
	private UILabel rankingLabel;
	[SerializeField]
	private UISprite gradeSprite;

	[SerializeField]
	private TweenAlpha changeTweenAlpha;
	[SerializeField]
	private TweenPosition changeTweenPos;

	[SerializeField]
	private Vector3 prevFromTweenPos = Vector3.zero;
	[SerializeField]
	private Vector3 prevToTweenPos = Vector3.zero;
	[SerializeField]
	private Vector3 changedFromTweenPos = Vector3.zero;
	[SerializeField]
	private Vector3 changedToTweenPos = Vector3.zero;

	[SerializeField]
	private float waitingDuration = 2.0f;

	private int ranking;

	private bool isRestrictTable = false;

	public void UpdateUI(int _ranking)
	{
		ranking = _ranking;

		if (IsHideRanking(ranking))
		{
			gameObject.SetActive(false);
		}
		else
		{
			gameObject.SetActive(true);

			SetGradeUI();
			SetRankingUI();
		}

		// The parent table relayout is skipped while a change animation is running.
		if (!isRestrictTable)
		{
			UITable table = transform.GetComponentInParent<UITable>();

			if (table != null)
			{
				table.Reposition();
			}
		}
	}

	/// <summary>
	/// 현재 랭킹과 이전 랭킹이 변했으면 UI 업데이트
	/// </summary>
	public void UpdateChangeRankUI(int _prevRanking, int _afterRanking)
	{
		// A new rank of 0 or an unchanged rank needs no animation, only a refresh.
		if (_afterRanking == 0 || _prevRanking == _afterRanking)
		{
			UpdateUI(_afterRanking);
			return;
		}

		// Without both tweens assigned, nothing happens beyond the early refresh.
		if (changeTweenAlpha != null && changeTweenPos != null)
		{
			changeTweenAlpha.enabled = false;
			changeTweenPos.enabled = false;


			// Hidden before and visible now: shown at once, then faded and moved in after
			// waitingDuration.
			if (IsHideRanking(_prevRanking) && !IsHideRanking(_afterRanking))
			{
				ChangeRank(_afterRanking, true);
				return;
			}

			if (IsHideRanking(_prevRanking) && IsHideRanking(_afterRanking))
			{
				Hide();
				return;
			}

			// Example: previous 0 and new 3 takes this fade-in path.
			if (_prevRanking == 0 && _prevRanking < _afterRanking)
			{
				ChangeRank(_afterRanking, true);
				return;
			}

			// The old rank is shown first, so the coroutine can animate it out before switching.
			UpdateUI(_prevRanking);
			isRestrictTable = true;
			StartCoroutine(ChangeRank(_prevRanking, _afterRanking));
		}
	}

	/// <summary>
	/// Waits for the object to be active, then waitingDuration, then fades and moves the old rank
	/// out for the alpha tween's duration. It then swaps the content and plays the alpha tween in
	/// reverse while moving in from the changed positions.
	/// </summary>
	private IEnumerator ChangeRank(int _prevRanking, int _afterRanking)
	{
		// 오른쪽 상단 메뉴창 들어오는 시간까지 기다려야 함
		while (!gameObject.activeSelf)
		{
			yield return null;
		}

		yield return new WaitForSeconds(waitingDuration);

		changeTweenAlpha.enabled = true;
		changeTweenAlpha.PlayForward();

		changeTweenPos.enabled = true;
		changeTweenPos.from = prevFromTweenPos;
		changeTweenPos.to = prevToTweenPos;
		changeTweenPos.ResetToBeginning();
		changeTweenPos.PlayForward();

		yield return new WaitForSeconds(changeTweenAlpha.duration);

		// A rank above maxRank is shown as "+maxRank" in the last band's colors; for example,
		// maxRank 100 and rank 150 show "+100". A rank below minRank goes to UpdateUI and is
		// hidden.
		if (_afterRanking > maxRank)
		{
			gameObject.SetActive(true);

			gradeSprite.color = gradeInfo[gradeInfo.Length - 1].basicColor;
			gradeSprite.gradientTop = gradeInfo[gradeInfo.Length - 1].gradientTop;
			gradeSprite.gradientBottom = gradeInfo[gradeInfo.Length - 1].gradientBottom;

			rankingLabel.text = string.Format("+{0}", maxRank);
		}
		else
		{
			UpdateUI(_afterRanking);
		}

		changeTweenAlpha.PlayReverse();

		changeTweenPos.from = changedFromTweenPos;
		changeTweenPos.to = changedToTweenPos;
		changeTweenPos.ResetToBeginning();
		changeTweenPos.PlayForward();

		isRestrictTable = false;
	}

	/// <summary>
	/// With isShow the badge fades 0 to 1 and moves in. Otherwise it fades 1 to 0, moves out, and
	/// calls Hide through the tween's finish callback. Both tweens start after waitingDuration.
	/// </summary>
	private void ChangeRank(int _rank, bool isShow)
	{
		changeTweenAlpha.enabled = true;
		changeTweenPos.enabled = true;

		UpdateUI(_rank);

		if (isShow)
		{
			changeTweenAlpha.delay = waitingDuration;
			changeTweenAlpha.from = 0.0f;
			changeTweenAlpha.to = 1.0f;
			changeTweenAlpha.ResetToBeginning();
			changeTweenAlpha.PlayForward();

			changeTweenPos.delay = waitingDuration;
			changeTweenPos.from = changedFromTweenPos;
			changeTweenPos.to = changedToTweenPos;
			changeTweenPos.ResetToBeginning();
			changeTweenPos.PlayForward();
		}
		else
		{
			changeTweenAlpha.delay = waitingDuration;
			changeTweenAlpha.from = 1.0f;
			changeTweenAlpha.to = 0.0f;
			changeTweenAlpha.eventReceiver = gameObject;
			changeTweenAlpha.callWhenFinished = "Hide";
			changeTweenAlpha.ResetToBeginning();
			changeTweenAlpha.PlayForward();

			changeTweenPos.delay = waitingDuration;
			changeTweenPos.from = prevFromTweenPos;
			changeTweenPos.to = prevToTweenPos;
			changeTweenPos.ResetToBeginning();
			changeTweenPos.PlayForward();
		}
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	private void OnDisable()
	{
		// Deactivation stops any running change coroutine, so the table is no longer held in place.
		isRestrictTable = false;
	}

	/// <summary>
	/// Both bounds are inclusive. With minRank 1 and maxRank 100, 0 and 101 are hidden and 100 is
	/// shown.
	/// </summary>
	public bool IsHideRanking(int _ranking)
	{
		if (_ranking < minRank || _ranking > maxRank)
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// The first band containing the rank wins. If no band matches, the sprite keeps its previous
	/// colors.
	/// </summary>
	private void SetGradeUI()
	{
		for (int i = 0; i < gradeInfo.Length; ++i)
		{
			if (ranking >= gradeInfo[i].min && ranking <= gradeInfo[i].max)
			{
				gradeSprite.color = gradeInfo[i].basicColor;
				gradeSprite.gradientTop = gradeInfo[i].gradientTop;
				gradeSprite.gradientBottom = gradeInfo[i].gradientBottom;
				return;
			}
		}
	}

	private void SetRankingUI()
	{
		rankingLabel.text = StringTable.GetNumber("G", ranking);
	}
}
