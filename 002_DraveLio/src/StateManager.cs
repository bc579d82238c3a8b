/*
 * Builds, for each animation name, a table from frame number to signals read from an event asset,
 * then fires the signals of the selected animations as the actor's current clip plays. Init fills
 * eventDict once, Select adds tables to selectDictList, Reset rewinds the frame cursor and clears
 * the selection, and RunEvent, called repeatedly, turns clip time into frames and advances
 * lastFrame through them. Init must run before Reset or RunEvent, because both read the stored
 * actor.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public abstract class StateManager : MonoBehaviour
{
	/// <summary>
	/// Every time-to-frame conversion here uses this rate, so 1.5 seconds becomes frame 45.
	/// </summary>
	private const float defaultAnimationFPS = 30f;

	protected abstract IEventItem EventAsset { get; }

	public abstract void Init(IActor actor);

	protected IActor actor;
	protected Dictionary<string, Dictionary<int, List<RuntimeSignalData>>> eventDict { get; private set; }
	/// <summary>
	/// Each entry is one animation's table. Selecting the same animation twice adds it twice, so
	/// its signals run twice.
	/// </summary>
	protected List<Dictionary<int, List<RuntimeSignalData>>> selectDictList = new List<Dictionary<int, List<RuntimeSignalData>>>();

	/// <summary>
	/// Whole loops of a looping clip already handled, so RunEvent replays only the loops completed
	/// since its previous call.
	/// </summary>
	private int accumulatedTimes;

	private int lastFrame = -1;
	private int animationFrame;

	public void Select(string animation)
	{
		if (eventDict is not null)
		{
			if (eventDict.ContainsKey(animation))
				selectDictList.Add(eventDict[animation]);
		}
	}

	protected void Init(IActor actor, Type type)
	{
		this.actor = actor;
		var sep = new char[] { ',' };
		var sep2 = new char[] { '-' };
		if (null == EventAsset)
			return;
		actor.CreateEventTable(EventAsset.events, type);
			
		var dict = new Dictionary<string, Dictionary<int, List<RuntimeSignalData>>>();
		for (var i = 0; i < EventAsset.signalCount; i++)
		{
			// Frames and params are comma lists paired by position, and the last param is reused
			// once params run out: frames "3,10-40" with params "a" give "a" to both entries.
			string[] frames = EventAsset[i].frames.Split(sep, StringSplitOptions.RemoveEmptyEntries);
			string[] param = EventAsset[i].param.Split(sep, StringSplitOptions.RemoveEmptyEntries);

			if (!dict.ContainsKey(EventAsset[i].animation))
				dict.Add(EventAsset[i].animation, new Dictionary<int, List<RuntimeSignalData>>());

			Dictionary<int, List<RuntimeSignalData>> animationName = dict[EventAsset[i].animation];
			for (var j = 0; j < frames.Length; j++)
			{
				RuntimeSignalData runtimeData = new RuntimeSignalData(EventAsset[i].type, param.Length > 0 ? param[Mathf.Min(j, param.Length - 1)] : string.Empty, EventAsset[i].forced);
				int frame;
				if (int.TryParse(frames[j], out frame)) // 하나의 수치.
				{
					if (!animationName.ContainsKey(frame))
						animationName.Add(frame, new List<RuntimeSignalData>());
					animationName[frame].Add(runtimeData);
				}
				else // '-'로 나눠진 두 수치.
				{
					// A range "s-e" is stored at frame s with time (e-s)/30 seconds, so "10-40"
					// becomes frame 10 lasting 1 second. A malformed or non-increasing range is
					// logged and skipped, and parsing goes on with the next entry.
					string[] frames2 = frames[j].Split(sep2, StringSplitOptions.RemoveEmptyEntries);
					try
					{
						if (frames2.Length >= 2)
						{
							int s;
							if (int.TryParse(frames2[0], out frame))
							{
								s = frame;
								if (int.TryParse(frames2[1], out frame))
								{
									int e = frame;
									if (s < e)
									{
										runtimeData.time = (e - s) / defaultAnimationFPS;
										if (!animationName.ContainsKey(s))
											animationName.Add(s, new List<RuntimeSignalData>());
										animationName[s].Add(runtimeData);
									}
									else
									{
										throw new System.Exception("Not available value. 's >= e'");
									}
								}
								else throw new System.Exception($"Not available value. '{frames2[1]}'");
							}
							else throw new System.Exception($"Not available value. '{frames2[0]}'");
						}
						else throw new System.Exception($"Not available value. '{frames[j]}'");
					}
					catch (Exception e)
					{
						Debug.LogError(e.ToString());
					}
				}
			}
			
		}
		eventDict = dict;
	}

	public void Reset()
	{
		lastFrame = -1;
		accumulatedTimes = 0;

		if (actor.currentAnimationState != null)
			animationFrame = (int)(actor.currentAnimationState.length * defaultAnimationFPS);
		else
			animationFrame = 0;

		selectDictList.Clear();
	}

	//////////////////////////////////////////////////////////////////////////
	// Event.
	//////////////////////////////////////////////////////////////////////////

	void RunEventImpl(int frame)
	{
		// Visits every frame from lastFrame through frame. On skipped frames only forced signals
		// fire, and on the target frame all of them do. Going from lastFrame 5 to frame 8 drops
		// non-forced signals at 5 to 7 and leaves lastFrame at 9.
		while (lastFrame <= frame)
		{
			for (int i = 0, icnt = selectDictList.Count; i < icnt; ++i)
			{
				if (selectDictList[i].ContainsKey(lastFrame))
				{
					for (int k = 0, kCnt = selectDictList[i][lastFrame].Count; k < kCnt; ++k)
					{
						if (selectDictList[i][lastFrame][k].forced || (lastFrame == frame))
						{
							// A false result returns without advancing lastFrame, so the next call
							// starts again at this frame and re-runs its earlier signals.
							if (!actor.DoSignal(selectDictList[i][lastFrame][k]))
								return;
						}
					}
				}
			}
			lastFrame++;
		}
	}

	public void RunEvent(bool forcedLastFrame = false)
	{
		if (selectDictList.Count <= 0)
			return;
	
		if (actor.animation == null || actor.currentAnimationState == null)
		{
			// 애니메이션이 없는 객체들은 모두 완료한 프레임으로 처리한다.
			RunEventImpl(animationFrame + 1);
		}
		else if (forcedLastFrame)
		{
			// Targets one past the clip's last frame, so pending forced signals fire.
			RunEventImpl((int)(actor.currentAnimationState.length * defaultAnimationFPS) + 1);
		}
		else if (!actor.currentAnimationState.IsLooping())
		{
			RunEventImpl((int)(actor.currentAnimationState.time * defaultAnimationFPS));
		}
		else
		{
			// For a looping clip, i counts completed loops and time is the offset into the current
			// one. With length 2 s, time 5.5 s and accumulatedTimes 1, one finished loop runs to
			// its end, lastFrame rewinds to -1, frames up to 45 run, and accumulatedTimes becomes
			// 2.
			int i = (int)(actor.currentAnimationState.time / actor.currentAnimationState.length);
			int times = i;
			float time = actor.currentAnimationState.time - i * actor.currentAnimationState.length;
			i -= accumulatedTimes;
			while (--i >= 0)
			{
				RunEventImpl((int)(actor.currentAnimationState.length * defaultAnimationFPS) + 1);
				lastFrame = -1;
			}
			RunEventImpl((int)(time * defaultAnimationFPS));
			accumulatedTimes = times;
		}
	}
}
