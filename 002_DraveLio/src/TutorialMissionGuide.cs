/*
 * Runs a set of TutorialMissionCheck objects as one tutorial stage and fires a PlayMaker event
 * when they are all done. Each enable calls Initialize, which applies the next queued Data entry
 * to every check, resets the checks, subscribes NextMission to their completeEvent and starts
 * their intro effects. Disabling the guide unsubscribes. CompleteAll waits until every check is
 * complete and then fades the guide out. The tween then calls Finish, which hides the guide and
 * broadcasts finishEventName.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialMissionGuide: MonoBehaviour
{
	/// <summary>
	/// Sorted index values of the checks. NextMission uses them to work out curTurn.
	/// </summary>
	private List<int> turnIndexList = new List<int>();
	private List<TutorialMissionCheck.Data> dataList = new List<TutorialMissionCheck.Data>();
	private int curTurn;
	private int dataIndex;
	public string finishEventName;
	public TutorialMissionCheck[] missionCheckArray;
	public TweenAlpha finishAlpha;
	public int CurTurn
	{
		get
		{
			return this.curTurn;
		}
	}
	public void Initialize()
	{
		this.turnIndexList.Clear();
		// dataIndex only grows in this class, so each enable takes the next entry added through
		// AddDataList. Once the entries run out, the checks keep their previous settings.
		if (this.dataIndex < this.dataList.Count)
		{
			this.SetCheckData(this.dataList[this.dataIndex]);
			this.dataIndex++;
		}
		for (int i = 0; i < this.missionCheckArray.Length; i++)
		{
			this.missionCheckArray[i].Initialize();
			this.missionCheckArray[i].completeEvent += new TutorialMissionCheck.Callback(this.NextMission);
			this.turnIndexList.Add(this.missionCheckArray[i].index);
		}
		this.turnIndexList.Sort();
		this.curTurn = 0;
		this.finishAlpha.enabled = false;
		base.gameObject.GetComponent<UIWidget>().alpha = 1f;
		this.StartCurMission();
	}
	public void Remove()
	{
		for (int i = 0; i < this.missionCheckArray.Length; i++)
		{
			this.missionCheckArray[i].completeEvent -= new TutorialMissionCheck.Callback(this.NextMission);
		}
	}
	private void StartCurMission()
	{
		if (this.missionCheckArray == null)
		{
			return;
		}
		for (int i = 0; i < this.missionCheckArray.Length; i++)
		{
			if (!this.missionCheckArray[i].GetStart())
			{
				this.missionCheckArray[i].StartEffect();
			}
		}
	}
	private bool IsCompleteCurMission()
	{
		if (this.missionCheckArray != null)
		{
			for (int i = 0; i < this.missionCheckArray.Length; i++)
			{
				if (!this.missionCheckArray[i].IsComplete())
				{
					return false;
				}
			}
		}
		return true;
	}
	private void SetCheckData(TutorialMissionCheck.Data data)
	{
		if (this.missionCheckArray != null)
		{
			for (int i = 0; i < this.missionCheckArray.Length; i++)
			{
				this.missionCheckArray[i].maxCount = data.maxCount;
				this.missionCheckArray[i].type = data.type;
				this.missionCheckArray[i].title.text = StringTable.Get(data.title);
				this.missionCheckArray[i].small_title.text = StringTable.Get(data.small_title);
				// Written with the same value on each pass. Finish later broadcasts it.
				this.finishEventName = data.finishEvent;
			}
		}
	}
	public void AddDataList(TutorialMissionCheck.Data data)
	{
		if (!this.dataList.Contains(data))
		{
			this.dataList.Add(data);
		}
	}
	/// <summary>
	/// Does nothing until every check is complete. Then curTurn becomes the count of indices less
	/// than or equal to the index at curTurn. With sorted indices 1, 2, 2, 3 and curTurn 0, the
	/// index read is 1 and curTurn becomes 1; the next call reads 2 and curTurn becomes 3.
	/// </summary>
	public void NextMission()
	{
		if (!this.IsCompleteCurMission())
		{
			return;
		}
		int num = this.turnIndexList[this.curTurn];
		this.curTurn = 0;
		for (int i = 0; i < this.turnIndexList.Count; i++)
		{
			if (this.turnIndexList[i] <= num)
			{
				this.curTurn++;
			}
		}
		this.StartCurMission();
	}
	public TutorialMissionCheck FindMissionCheck(TutorialMissionCheck.MissionType _type)
	{
		for (int i = 0; i < this.missionCheckArray.Length; i++)
		{
			if (this.missionCheckArray[i].type == _type)
			{
				return this.missionCheckArray[i];
			}
		}
		return null;
	}
	/// <summary>
	/// Returns false when no check has this type; otherwise it uses the first match from
	/// FindMissionCheck.
	/// </summary>
	public bool IsComplete(TutorialMissionCheck.MissionType _type)
	{
		TutorialMissionCheck tutorialMissionCheck = this.FindMissionCheck(_type);
		return !(tutorialMissionCheck == null) && tutorialMissionCheck.IsComplete();
	}
	/// <summary>
	/// Unlike IsComplete, this needs only full counts, not finished completion effects.
	/// </summary>
	public bool IsCompleteAll()
	{
		for (int i = 0; i < this.missionCheckArray.Length; i++)
		{
			if (!this.missionCheckArray[i].IsMaxCount())
			{
				return false;
			}
		}
		return true;
	}
	/// <summary>
	/// Polls once per frame until all checks are complete, then plays finishAlpha in reverse. The
	/// tween's end calls Finish by name.
	/// </summary>
	public IEnumerator CompleteAll()
	{
		while (true)
		{
			bool flag = true;
			for (int i = 0; i < this.missionCheckArray.Length; i++)
			{
				if (!this.missionCheckArray[i].IsComplete())
				{
					flag = false;
				}
			}
			if (flag)
			{
				break;
			}
			yield return null;
		}
		this.finishAlpha.enabled = true;
		this.finishAlpha.ResetToBeginning();
		this.finishAlpha.PlayReverse();
		this.finishAlpha.eventReceiver = base.gameObject;
		this.finishAlpha.callWhenFinished = "Finish";
		yield break;
	}
	public void Finish()
	{
		base.gameObject.SetActive(false);
		PlayMakerFSM.BroadcastEvent(this.finishEventName);
	}
	public void OnEnable()
	{
		this.Initialize();
	}
	public void OnDisable()
	{
		this.Remove();
	}
}
