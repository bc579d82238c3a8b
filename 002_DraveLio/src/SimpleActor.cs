/*
 * A lightweight actor that instantiates its prefab under itself, gathers the Animation and
 * SetAnimSpeed components beneath it, and plays named actions across all of them. Init must run
 * first: it fills the component arrays and the StateManager list that PlayAction, LateUpdate and
 * the signal methods read. PlayAction flushes and re-selects each StateManager before playing the
 * clip, then fires message callbacks and switches looping audio. LateUpdate keeps the state
 * managers running while an animation is active. Effect and sound signals are resolved through an
 * event table keyed by data type and id, which CreateEventTable fills.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SimpleActor : MonoBehaviour, IActor
{
	public Animation animation
	{
		get;
		private set;
	}

	public SetAnimSpeed animationCtrl
	{
		get;
		private set;
	}

	public CallMessageData[] messageDatas
	{
		get
		{
			if(callMessageEvent != null)
				return callMessageEvent.datas;
			return null;
		}
	}

	public AnimationState currentAnimationState
	{
		get;
		private set;
	}

	public Vector3 position
	{
		get
		{
			return transform.position;
		}
	}

	public string name
	{
		get
		{
			return base.name;
		}
	}

	public GameObject prefab;

	private GameObject mObject;
	private EffectController effectCtrl;
	private SoundController soundCtrl;
	private SetAnimSpeed[] squadAnimCtrl;
	private Animation[] animationList;
	public CallMessageEventAsset callMessageEvent;

	public string currAnimation = string.Empty;

	public float crossFadeTime = 0.15f;

	private Transform mTrans;
	private GameObject mGameObject;
	
	/// <summary>
	/// Caches the Transform on first access; other members go through this property instead of the
	/// component lookup.
	/// </summary>
	public Transform transform
	{
		get
		{
			if (mTrans == null)
			{
				mTrans = base.transform;
			}
			return mTrans;
		}
	}

	public GameObject cachedGameObject
	{
		get
		{
			if (mGameObject == null)
			{
				mGameObject = transform.gameObject;
			}
			return mGameObject;
		}
	}

	private StateManager[] states;

	/// <summary>
	/// Maps data type to id to every registered entry with that id, so one id can yield several
	/// effect or sound entries.
	/// </summary>
	private Dictionary<Type, Dictionary<string, List<IEventData>>> eventDataList = new Dictionary<Type, Dictionary<string, List<IEventData>>>();

	public void Init(string animationName = "wait")
	{
		mObject = ResourceManager.Instantiate(prefab);
		mObject.SetParent(transform);

		effectCtrl = GetComponent<EffectController>();
		soundCtrl = GetComponent<SoundController>();
		animationCtrl = GetComponentInChildren<SetAnimSpeed>();
		squadAnimCtrl = GetComponentsInChildren<SetAnimSpeed>();
		animationList = GetComponentsInChildren<Animation>();

		// The first Animation found becomes the public one; each clip is sampled so its pose is
		// applied before playback starts.
		if (animationList.Length > 0)
		{
			animation = animationList[0];

			for (int i = 0; i < animationList.Length; i++)
			{
				// With more than one SetAnimSpeed, the i-th controller is paired with the i-th
				// Animation by index; otherwise the first controller serves all of them.
				if (squadAnimCtrl != null && squadAnimCtrl.Length > 1)
					animationList[i].clip = Actor.GetClip(squadAnimCtrl[i], animationList[i], animationName);
				else
					animationList[i].clip = Actor.GetClip(animationCtrl, animationList[i], animationName);
				if (animationList[i].clip != null)
				{
					animationList[i].Sample();
				}
			}
		}

		// States are initialised before the first PlayAction, because PlayAction iterates them.
		InitState();
		PlayAction(animationName);
	}

	void InitState()
	{
		states = GetComponentsInChildren<StateManager>();
		for (int i = 0; i < states.Length; ++i)
			states[i].Init(this);
	}

	public void InitRenderSetting()
	{
		var mainModelGO = transform.GetChild(0).gameObject;
		if (mainModelGO)
		{
			var setGlobalRenderENV = mainModelGO.GetComponentInChildren<SetGlobalRenderENV>();
			if (setGlobalRenderENV)
			{
				setGlobalRenderENV.InitRenderSetting();
			}
		}
	}

	/// <summary>
	/// Null datas removes the whole table for that type; otherwise entries are appended, so
	/// registering the same array twice stores each entry twice under its id.
	/// </summary>
	public void CreateEventTable(IEventData[] datas, Type type)
	{
		if (datas == null)
		{
			if (eventDataList.ContainsKey(type))
				eventDataList.Remove(type);
			return;
		}

		if (!eventDataList.ContainsKey(type))
			eventDataList.Add(type, new Dictionary<string, List<IEventData>>());

		var eventDataTable = eventDataList[type];
		for (int i = 0; i < datas.Length; i++)
		{
			if (!eventDataTable.ContainsKey(datas[i].id))
				eventDataTable.Add(datas[i].id, new List<IEventData>());
			eventDataTable[datas[i].id].Add(datas[i]);
		}
	}

	void LateUpdate()
	{
		if (currentAnimationState != null && !string.IsNullOrEmpty(currAnimation))
		{
			// State events run every frame only while an animation is playing; PlayAction runs
			// them once with true before resetting.
			int m = 0, n = states.Length;
			while (m < n)
			{
				states[m].RunEvent(false);
				++m;
			}
		}
	}

	AnimationState PlayAnimationSingleAnimCtrl(string anim)
	{
		// Speed is the per-animation speed times the global speed, e.g. 1.5 × 0.8 = 1.2; with no
		// controller it stays 1.
		float speed = 1f;
		if (animationCtrl != null)
			speed = animationCtrl.GetSpeed(anim) * animationCtrl.GlobalSpeed;


		AnimationState state = null;
		for (int i = 0; i < animationList.Length; i++)
		{
			var tmp = Actor.PlayAnimation(animationCtrl, animationList[i], anim, speed, crossFadeTime);
			// Every Animation is played, but only the first non-null state is kept as the result.
			if (tmp != null && state == null)
			{
				state = tmp;
			}
		}
		return state;
	}

	AnimationState PlayAnimationMultiAnimCtrl(string anim)
	{
		AnimationState state = null;
		for (int i = 0; i < animationList.Length; i++)
		{
			float speed = 1f;
			// Each Animation uses the speed of its own paired controller.
			if(squadAnimCtrl[i] != null)
				speed = squadAnimCtrl[i].GetSpeed(anim) * squadAnimCtrl[i].GlobalSpeed;
			var tmp = Actor.PlayAnimation(squadAnimCtrl[i], animationList[i], anim, speed, crossFadeTime);
			if (tmp != null && state == null)
			{
				state = tmp;
			}
		}
		return state;
	}

	bool PlayAnimation(string anim)
	{
		AnimationState state = null;
		// Fewer than two controllers means one shared speed; two or more switch to per-index
		// pairing.
		if(squadAnimCtrl ==null || squadAnimCtrl.Length<2)
			state = PlayAnimationSingleAnimCtrl(anim);
		else
			state = PlayAnimationMultiAnimCtrl(anim);

		if (messageDatas!=null)
		{
			for (int i = 0, n = messageDatas.Length; i < n; ++i)
			{
				messageDatas[i].Run(this, anim, CallMessageType.Enter);
			}
		}

		if (soundCtrl != null)
		{
			// currAnimation still holds the previous name here, since it is updated below, so the
			// old loop audio stops before the new one starts.
			soundCtrl.StopLoopAudio(currAnimation);
			soundCtrl.PlayLoopAudio(anim);
		}

		if (state != null)
		{
			currentAnimationState = state;
			currAnimation = anim;
		}
		else
		{
			// When no Animation could play the clip, the state is cleared so LateUpdate stops
			// running state events; the method still returns true.
			currentAnimationState = null;
			currAnimation = string.Empty;
			Debug.LogWarning(Debug.Append("Failed to play animation [").Append(name).Append(":").Append(anim).Append("]"), null, LogFilter.SYSTEM);
		}
		return true;
	}

	public bool PlayAction(int actionCode, int atkCode, bool forceFsm = false)
	{
		// Only the action code is used, converted to an animation name; atkCode and forceFsm are
		// ignored.
		return PlayAction(Parameter.ToString(actionCode));
	}

	public bool PlayAction(string anim)
	{
		// Every state's events run once with true before any state is reset; then each state
		// resets and selects the new animation.
		for (int i = 0, n = states.Length; i < n; ++i)
			states[i].RunEvent(true);
		for (int i = 0, n = states.Length; i < n; ++i)
		{
			states[i].Reset();
			states[i].Select(anim);
		}
		return PlayAnimation(anim);
	}

	/// <summary>
	/// Returns defaultTrans for an empty name or when no follow transform matches.
	/// </summary>
	public Transform GetNode(string node, Transform defaultTrans = null)
	{
		if (string.IsNullOrEmpty(node))
			return defaultTrans;
		Transform result = transform.GetFollowTransform(node);
		if (result != null)
			return result;
		return defaultTrans;
	}

	/// <summary>
	/// Handles only effect play, effect stop and sound signals; other types log a warning. Returns
	/// true in every case.
	/// </summary>
	public bool DoSignal(RuntimeSignalData signal)
	{
		switch (signal.type)
		{
			case eSignalType.EffectPlay:
				SendEffectSignal(signal.param, true);
				break;

			case eSignalType.EffectStop:
				SendEffectSignal(signal.param, false);
				break;

			case eSignalType.Sound:
				SendSoundSignal(signal.param);
				break;

			default:
				Debug.LogWarning(Debug.Append("Not Implemented Signal [ ").Append(signal.type).Append(" ]"), null, LogFilter.SYSTEM);
				break;
		}
		return true;
	}

	/// <summary>
	/// Returns null when either the type or the id has no entry.
	/// </summary>
	List<IEventData> GetEventData<T>(string name) where T : EventData
	{
		if (!eventDataList.ContainsKey(typeof(T)))
			return null;
		var eventDataTable = eventDataList[typeof(T)];
		if (!eventDataTable.ContainsKey(name))
			return null;
		return eventDataTable[name];
	}

	public void SendEffectSignal(string param, bool play)
	{
		if (string.IsNullOrEmpty(param))
			return;
		// Playing looks up all EffectData entries for the id; stopping passes the raw id straight
		// to the effect controller without a lookup.
		if (play)
		{
			var data = GetEventData<EffectData>(param);
			if (data != null)
			{
				for (int i = 0; i < data.Count; ++i)
					effectCtrl.OnSignal(data[i] as EffectData, play, false);
			}
		}
		else if (play == false)
		{
			effectCtrl.OnStopSignal(param);
		}
	}

	void SendSoundSignal(string param)
	{
		if (string.IsNullOrEmpty(param))
			return;
		var data = GetEventData<SoundData>(param);
		if (data != null)
		{
			for (int i = 0; i < data.Count; ++i)
				soundCtrl.OnSignal(data[i] as SoundData);
		}
	}

	/// <summary>
	/// Stops all effects when the actor is disabled so none keep playing.
	/// </summary>
	void OnDisable()
	{
		if (effectCtrl != null)
			effectCtrl.StopAllEffect();
	}
}
