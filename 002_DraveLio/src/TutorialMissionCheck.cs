/*
 * Tracks one tutorial objective as a counter from 0 to maxCount and drives its NGUI tweens and
 * effect objects. Initialize resets the counter and visuals, and StartEffect plays the intro color
 * tween. UpdateMission adds progress, and its scale tween calls FinishUpdate to refresh the label.
 * Reaching maxCount starts the completion alpha tween, whose end calls FinishComplete; that sets
 * the finished flag and raises completeEvent, and only then does IsComplete report true. While the
 * tutorial skip popup is open, the renderers of the effect objects get render queue 0, and they
 * get -1 back when it closes.
 */
using System;
using UnityEngine;

public class TutorialMissionCheck: MonoBehaviour
{
	/// <summary>
	/// Setup for one objective. TutorialMissionGuide copies maxCount and type onto the checks and
	/// looks title and small_title up in StringTable.
	/// </summary>
	[Serializable]
	public class Data
	{
		public int maxCount;
		public TutorialMissionCheck.MissionType type;
		public string title;
		public string small_title;
		public string finishEvent;
	}
	public enum MissionType
	{
		UsePressCard,
		UseDragCard,
		UseSkill,
		EnemyLeaderDie,
		EnemyTowerDestroy,
		EnemyUnitDie,
		LeaderMove,
		EnemyNexus,
		UseCard
	}
	public delegate void Callback();
	public int index;
	public int maxCount;
	public TutorialMissionCheck.MissionType type;
	public UILabel missionCount;
	public TweenColor startColorEffect;
	public GameObject completeMark;
	public GameObject completeEffect;
	public TweenAlpha completeAlpha;
	public TweenScale updateEffect;
	public GameObject updateEffectParticle;
	public UILabel title;
	public UILabel small_title;
	/// <summary>
	/// Current progress. UpdateMission keeps it at or below maxCount.
	/// </summary>
	protected int count;
	/// <summary>
	/// Set only by FinishComplete, after the completion tween has ended. IsComplete needs this flag
	/// as well as a full count.
	/// </summary>
	protected bool isFinishEffect;
	protected bool isStart;
	public event TutorialMissionCheck.Callback completeEvent;
	public int GetCount()
	{
		return this.count;
	}
	public bool GetCompleteEffect()
	{
		return this.isFinishEffect;
	}
	public bool GetStart()
	{
		return this.isStart;
	}
	public void Initialize()
	{
		base.gameObject.SetActive(true);
		this.count = 0;
		this.completeMark.SetActive(false);
		if (this.completeEffect != null)
		{
			this.completeEffect.SetActive(false);
		}
		this.isFinishEffect = false;
		this.isStart = false;
		this.completeAlpha.GetComponent<UIWidget>().alpha = 1f;
		if (this.updateEffectParticle != null)
		{
			this.updateEffectParticle.SetActive(false);
		}
		this.missionCount.text = string.Format("{0}/{1}", this.count, this.maxCount);
	}
	public void StartEffect()
	{
		if (this.startColorEffect == null)
		{
			return;
		}
		this.startColorEffect.enabled = true;
		this.startColorEffect.ResetToBeginning();
		this.startColorEffect.PlayForward();
		this.isStart = true;
	}
	/// <summary>
	/// Hooks the skip popup events only in the Off_Tutorial battle mode. OnDisable checks the same
	/// mode, so handlers are removed under the same condition they were added.
	/// </summary>
	private void OnEnable()
	{
		if (MainSystem.level.mode != BattleEnum.Off_Tutorial)
		{
			return;
		}
		TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
		if (tutorialGame != null)
		{
			tutorialGame.OpenSkipPopup += new TutorialGame.Callback_Default(this.TutorialOpenSkipPopup);
			tutorialGame.CancelSkipPopup += new TutorialGame.Callback_Default(this.TutorialCloseSkipPopup);
		}
	}
	private void OnDisable()
	{
		if (MainSystem.level.mode != BattleEnum.Off_Tutorial)
		{
			return;
		}
		TutorialGame tutorialGame = MainSystem.ui.Get<TutorialGame>();
		if (tutorialGame != null)
		{
			tutorialGame.OpenSkipPopup -= new TutorialGame.Callback_Default(this.TutorialOpenSkipPopup);
			tutorialGame.CancelSkipPopup -= new TutorialGame.Callback_Default(this.TutorialCloseSkipPopup);
		}
	}
	public void TutorialOpenSkipPopup()
	{
		this.SetRenderQueue(this.completeEffect, 0);
		this.SetRenderQueue(this.updateEffectParticle, 0);
	}
	public void TutorialCloseSkipPopup()
	{
		this.SetRenderQueue(this.completeEffect, -1);
		this.SetRenderQueue(this.updateEffectParticle, -1);
	}
	/// <summary>
	/// Reading Renderer.material gives each renderer its own material instance. A render queue of
	/// -1 makes Unity use the shader's own queue again.
	/// </summary>
	protected void SetRenderQueue(GameObject _gObject, int _renderqueue)
	{
		if (_gObject == null)
		{
			return;
		}
		Renderer[] componentsInChildren = _gObject.GetComponentsInChildren<Renderer>();
		if (componentsInChildren == null || componentsInChildren.Length == 0)
		{
			return;
		}
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			componentsInChildren[i].material.renderQueue = _renderqueue;
		}
	}
	public void UpdateMission(int _addValue)
	{
		// Clamps any overshoot: with maxCount 3 and count 2, adding 5 leaves count at 3.
		this.count += _addValue;
		if (this.count > this.maxCount)
		{
			this.count = this.maxCount;
		}
		if (this.updateEffectParticle != null)
		{
			this.updateEffectParticle.SetActive(false);
			this.updateEffectParticle.SetActive(true);
		}
		this.updateEffect.enabled = true;
		this.updateEffect.ResetToBeginning();
		this.updateEffect.PlayForward();
		// The label is not changed here. The tween calls FinishUpdate by name when it ends, and
		// that is where the new count is shown.
		this.updateEffect.eventReceiver = base.gameObject;
		this.updateEffect.callWhenFinished = "FinishUpdate";
		if (this.IsMaxCount())
		{
			this.CompleteEffect();
		}
	}
	public void FinishUpdate()
	{
		this.updateEffect.PlayReverse();
		this.missionCount.text = string.Format("{0}/{1}", this.count, this.maxCount);
	}
	public bool IsMaxCount()
	{
		return this.count >= this.maxCount;
	}
	public bool IsComplete()
	{
		return this.IsMaxCount() && this.isFinishEffect;
	}
	public void CompleteEffect()
	{
		// Replays the completion effect unless three things already hold: the mark is active, the
		// effect object (if any) is active, and the finished flag is set. Once all three hold,
		// repeated calls do nothing.
		if (!this.completeMark.activeInHierarchy || (this.completeEffect != null && !this.completeEffect.activeInHierarchy) || !this.isFinishEffect)
		{
			this.completeMark.SetActive(true);
			if (this.completeEffect != null)
			{
				this.completeEffect.SetActive(true);
			}
			this.completeAlpha.enabled = true;
			this.completeAlpha.ResetToBeginning();
			this.completeAlpha.PlayForward();
			this.completeAlpha.eventReceiver = base.gameObject;
			this.completeAlpha.callWhenFinished = "FinishComplete";
		}
	}
	public void FinishComplete()
	{
		// The flag is set before completeEvent is raised, so a listener such as
		// TutorialMissionGuide.NextMission sees IsComplete as true.
		this.isFinishEffect = true;
		if (this.completeEvent != null)
		{
			this.completeEvent();
		}
	}
}
