/*
 * Flies a red or blue projectile effect from a start point to a tower score marker when a unit
 * dies, then updates the displayed and tower scores. Show stores the dead unit's team, lets
 * SetAnimation compute the path points in this transform's local space, and starts ShowDelayProc.
 * After startDelay, ShowDelayProc picks the effect, raises the opposing side's display score and
 * starts PlayAniProc. PlayAniProc steps the effect along the curves and calls OnFinished, which
 * refreshes the tower score and starts HideDelayProc to hide everything after destroyDelay. Each
 * coroutine handle is stopped before it is restarted, so a new Show replaces a pending run.
 */
using System;
using TordeVia;
using PigeonCoopToolkit.Effects.Trails;
using UnityEngine;

public class MakeScoreEffect : MonoBehaviour
{
	/// <summary>
	/// Set in Start from the local position; HideDelayProc writes it back to the transform when the
	/// effect is hidden.
	/// </summary>
	public Vector3 originalPos;

	public Transform start;

	public Transform currentEffect;

	public GameObject projectileFX_red;

	public GameObject projectileFX_blue;

	public Trail trailRed;

	public Trail trailBlue;

	private Coroutine ShowDelayEnumerator;

	private Coroutine HideDelayEnumerator;

	private Coroutine PlayAniEnumerator;

	private int score;

	private TeamType deaderTeam;

	/// <summary>
	/// Path points in this transform's local space, filled by SetAnimation; only their x and y are
	/// used when moving the effect.
	/// </summary>
	private Vector3 from;

	private Vector3 to;

	private Vector3 direction;

	public AnimationCurve StartToPass;

	public AnimationCurve PassToDestination;

	public float duration;

	public float addedForce;

	public float angle;

	public float destroyDelay = 2f;

	public float startDelay = 2f;

	/// <summary>
	/// Seconds elapsed in the current flight; reset to zero at the start of PlayAniProc.
	/// </summary>
	private float flowTime;

	public void Start()
	{
		originalPos = base.transform.localPosition;
	}

	public void Show(TeamType deaderTeam)
	{
		this.deaderTeam = deaderTeam;
		SetAnimation();
		if (ShowDelayEnumerator != null)
		{
			StopCoroutine(ShowDelayEnumerator);
		}
		ShowDelayEnumerator = StartCoroutine(ShowDelayProc());
	}

	public void OnFinished()
	{
		if (HideDelayEnumerator != null)
		{
			StopCoroutine(HideDelayEnumerator);
		}
		HideDelayEnumerator = StartCoroutine(HideDelayProc());
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame != null)
		{
			singleModeGame.ingameInfo.SetTowerScore();
		}
	}

	private System.Collections.IEnumerator ShowDelayProc()
	{
		yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(startDelay));
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame == null)
		{
			ShowDelayEnumerator = null;
			yield break;
		}
		// A pending hide from an earlier flight is cancelled, and both effects are switched off so
		// only the one chosen below is visible.
		if (HideDelayEnumerator != null)
		{
			StopCoroutine(HideDelayEnumerator);
			HideDelayEnumerator = null;
			projectileFX_red.SetActive(value: false);
			projectileFX_blue.SetActive(value: false);
		}
		// A death on the other team gets the red effect; a death on the local player's team gets
		// the blue one.
		if (deaderTeam != UnitManager.MyTeam)
		{
			currentEffect = projectileFX_red.transform;
			projectileFX_red.SetActive(value: true);
		}
		else
		{
			currentEffect = projectileFX_blue.transform;
			projectileFX_blue.SetActive(value: true);
		}
		// The death is credited to the opposite side: a Dark death raises the Light display score,
		// and any other team raises the Dark score.
		if (deaderTeam == TeamType.Dark)
		{
			singleModeGame.ingameInfo.desplayScore_LightSide++;
		}
		else
		{
			singleModeGame.ingameInfo.desplayScore_DarkSide++;
		}
		if (PlayAniEnumerator != null)
		{
			StopCoroutine(PlayAniEnumerator);
		}
		PlayAniEnumerator = StartCoroutine(PlayAniProc());
		ShowDelayEnumerator = null;
	}

	private System.Collections.IEnumerator HideDelayProc()
	{
		yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(destroyDelay));
		projectileFX_red.SetActive(value: false);
		projectileFX_blue.SetActive(value: false);
		trailRed.Emit = false;
		trailBlue.Emit = false;
		base.transform.position = originalPos;
		HideDelayEnumerator = null;
	}

	private System.Collections.IEnumerator PlayAniProc()
	{
		currentEffect.gameObject.SetActive(value: true);
		trailRed.Emit = true;
		trailBlue.Emit = true;
		flowTime = 0f;
		float ratio = 0f;
		Vector3 xz = Vector3.zero;
		Vector3 pos = Vector3.zero;
		// Runs in 0.02-second steps until flowTime reaches duration; duration 0.5 gives 25 steps,
		// and a duration of zero or less skips the loop.
		while (!(duration <= flowTime))
		{
			yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.02f));
			flowTime += 0.02f;
			ratio = flowTime / duration;
			float passRatio = StartToPass.Evaluate(ratio);
			float destinationRatio = PassToDestination.Evaluate(ratio);
			// Two-stage blend: xz moves from `from` toward `direction` by the StartToPass curve,
			// then pos moves from xz toward `to` by PassToDestination.
			xz.x = Mathf.Lerp(from.x, direction.x, passRatio);
			xz.y = Mathf.Lerp(from.y, direction.y, passRatio);
			pos.x = Mathf.Lerp(xz.x, to.x, destinationRatio);
			pos.y = Mathf.Lerp(xz.y, to.y, destinationRatio);
			currentEffect.localPosition = pos;
		}
		// Snaps to the exact end point, since the last step can stop short of the curves' end
		// values.
		currentEffect.localPosition = to;
		OnFinished();
		PlayAniEnumerator = null;
	}

	public void SetAnimation()
	{
		Camera cachedCamera = MainSystem.ui.camera.cachedCamera;
		Vector3 position = start.position;
		from = base.transform.InverseTransformPoint(position);
		SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
		if (singleModeGame != null)
		{
			if (UnitManager.MyTeam != deaderTeam)
			{
				// The next tower on the left score bar is the target; when there is none, the left
				// score label is used.
				to = base.transform.InverseTransformPoint(((!(singleModeGame.towerState.leftScore.GetNextTower() != null)) ? singleModeGame.towerState.leftScoreLabel : singleModeGame.towerState.leftScore.GetNextTower()).worldCenter);
			}
			else
			{
				to = base.transform.InverseTransformPoint(((!(singleModeGame.towerState.rightScore.GetNextTower() != null)) ? singleModeGame.towerState.rightScoreLabel : singleModeGame.towerState.rightScore.GetNextTower()).worldCenter);
			}
			direction = Vector3.zero;
			// Offsets the start position by a unit vector at `angle` degrees (sine for x, cosine
			// for y), then scales it by addedForce; angle 0 gives an offset of (0, 1).
			direction.x = start.position.x + Mathf.Sin(angle * ((float)Math.PI / 180f));
			direction.y = start.position.y + Mathf.Cos(angle * ((float)Math.PI / 180f));
			direction *= addedForce;
		}
	}
}
