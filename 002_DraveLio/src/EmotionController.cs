/*
 * Drives the in-match emote panel and the stack of emote bubbles. Toggling the panel starts an
 * alpha tween, a position tween and OpenAnimationProc, which spreads the buttons out through
 * SetPosition. A local pick is sent to the server and then shown through the same path as a remote
 * one. ReceiveEmotionMessage keeps at most MaxMessage bubbles under Pivot, parks any overflow in
 * messagePool and restarts Repotition to restack them; OnRemoveHeadEmotion drops the oldest bubble
 * and replays one parked message. Clear stops both coroutines and empties both queues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class EmotionController : MonoBehaviour
{
	/// <summary>
	/// Snapshot of an emote that arrived while the bubble stack was full, replayed later by
	/// OnRemoveHeadEmotion.
	/// </summary>
	public struct EmotionInfo
	{
		public long uid;

		public int type;

		public int face;

		public string param;
	}

	public GameObject root;

	public Transform btnPivot;

	public GameObject prefab;

	public List<Transform> buttons;

	public TweenAlpha alpha;

	public TweenPosition positionTween;

	public UIGrid Pivot;

	/// <summary>
	/// Set false by SetDisableButton; while false, OnClickEmotion no longer opens or closes the
	/// panel.
	/// </summary>
	private bool isAbleSend = true;

	[SerializeField]
	private GameObject blockGroup;

	[SerializeField]
	private UISprite blockProcImage;

	/// <summary>
	/// Full cooldown in seconds; LockEmotionBtn divides the remaining time by it to get the overlay
	/// fill.
	/// </summary>
	[SerializeField]
	private float blockTime = 3f;

	public bool isShowEmoticons;

	public float maxTime = 2f;

	public float buttonPadding_X = 150f;

	public float buttonPadding_Y = 150f;

	/// <summary>
	/// Buttons per row in the SetPosition grid; it is a divisor, so it must not be zero.
	/// </summary>
	public int buttonRow = 2;

	private float fill;

	private float flowTime;

	public EmotionBtn btnPrefab;

	/// <summary>
	/// Bubbles on screen, oldest at the head, capped at MaxMessage entries.
	/// </summary>
	private Queue<Emotion> emotions = new Queue<Emotion>();

	public int MaxMessage = 3;

	public float DelayTime = 3f;

	private const int cEmoticonSpriteNum = 3;

	private float repositionMaxTime = 0.5f;

	public float repositionPadding = 170f;

	public int uniqNum;

	public Vector3 startPos;

	public Vector3 endPos;

	private Coroutine repositionEnumerator;

	private Coroutine openAnimationEnumerator;

	private bool isGameOver;

	public Queue<EmotionInfo> messagePool = new Queue<EmotionInfo>();

	private float repositionTime;

	private float repositionPercent;

	public UISprite ChatBtnImage;

	public Action emotionCoolTime;

	public float BlockTime => blockTime;

	public void Start()
	{
		// Observers cannot send, so buttons are built only for players; each starts at the pivot
		// and SetPosition spreads them out later.
		if (!MainSystem.IsObserver)
		{
			int emotionCount = GameBridge.GetEmotionCount();
			for (int i = 0; i < emotionCount; i++)
			{
				EmotionBtn item = ResourceManager.Instantiate(btnPrefab);
				item.transform.parent = btnPivot.transform;
				item.transform.localPosition = Vector3.zero;
				item.transform.localScale = Vector3.one;
				item.UpdateUI(i);
				item.gameObject.SetActive(value: true);
				buttons.Add(item.transform);
			}
			blockGroup.SetActive(value: false);
		}
	}

	public void SetGameOver()
	{
		// From now on, incoming emotes go to the result screen instead of becoming bubbles.
		isGameOver = true;
		Clear();
	}

	public void OnDestroy()
	{
		// The press handler is detached only while the panel is open.
		if (isShowEmoticons)
		{
			UICamera.onPress = (UICamera.BoolDelegate)Delegate.Remove(UICamera.onPress, (UICamera.BoolDelegate)OnFallbackPress);
		}
		Clear();
	}

	internal void DismissEmotes()
	{
		// Hides the panel at once, skipping the closing tween, and hides every bubble before Clear
		// destroys them.
		isShowEmoticons = false;
		if (root != null)
		{
			root.SetActive(value: false);
		}
		foreach (Emotion emotion in emotions)
		{
			if (emotion != null)
			{
				emotion.gameObject.SetActive(value: false);
			}
		}
		Clear();
	}

	public void Clear()
	{
		// Coroutines are stopped first so neither one touches a bubble destroyed below.
		if (openAnimationEnumerator != null)
		{
			StopCoroutine(openAnimationEnumerator);
			openAnimationEnumerator = null;
		}
		if (repositionEnumerator != null)
		{
			StopCoroutine(repositionEnumerator);
			repositionEnumerator = null;
		}
		while (emotions.Count > 0)
		{
			Emotion emotion = emotions.Dequeue();
			emotion.clear();
			UnityEngine.Object.Destroy(emotion);
		}
		emotions.Clear();
		// Parked messages are dropped too, so none are replayed after a clear.
		messagePool.Clear();
	}

	public void OnSelectEmoticonOthers(long uid, int emoticon)
	{
		if (!GalacticDisplay.SettingsController.EmotesEnabled)
		{
			return;
		}
		if (isGameOver)
		{
			if (MainSystem.IsObserver)
			{
				Game game = MainSystem.ui.Get<Game>();
				if (game != null)
				{
					game.GetObserver().resultPopup.OnSelectEmoticonOthers(uid, emoticon);
				}
			}
			else
			{
				SingleModeGame singleModeGame = MainSystem.ui.Get<SingleModeGame>();
				if (singleModeGame != null)
				{
					singleModeGame.ingameResult.OnSelectEmoticonOthers(uid, emoticon);
				}
			}
		}
		else
		{
			int cardId = 0;
			string param = string.Empty;
			// The last player whose usn matches supplies cardId; it stays 0 when nothing matches
			// or the unit is missing.
			for (int i = 0; i < UnitManager.PlayerDatas.Count; i++)
			{
				if (UnitManager.PlayerDatas[i].usn == uid)
				{
					Unit unit = UnitManager.PlayerDatas[i].unit;
					if ((bool)unit)
					{
						cardId = unit.property.CardId;
					}
				}
			}
			EmotionListData emotionIcon = GameBridge.GetEmotionIcon(emoticon);
			// Emote ids with no icon data are dropped.
			if (emotionIcon != null)
			{
				param = emotionIcon.RES_NAME;
				int tYPE = emotionIcon.TYPE;
				ReceiveEmotionMessage(uid, tYPE, cardId, param);
			}
		}
	}

	public void OnClickEmotionBtn(EmotionBtn btn)
	{
		// Ignored while the cooldown overlay is up. Otherwise it sends the button index, shows the
		// bubble under the user's own usn, toggles the panel and fires the cooldown callback.
		if (!GalacticDisplay.SettingsController.EmotesEnabled || btn == null || blockGroup.activeSelf)
		{
			return;
		}
		int idx = btn.idx;
		MainSystem.pvpClient.SendEmoticon(idx);
		OnSelectEmoticonOthers(idx);
		OnClickEmotion();
		if (emotionCoolTime != null)
		{
			emotionCoolTime();
		}
	}

	public void CloseEmotion()
	{
		if (isShowEmoticons)
		{
			OnClickEmotion();
		}
	}

	public void OnClickEmotion()
	{
		if (!GalacticDisplay.SettingsController.EmotesEnabled)
		{
			return;
		}
		if (!isAbleSend || blockGroup.activeSelf)
		{
			return;
		}
		// When opening, root is shown at once; when closing, it stays visible until
		// OpenAnimationProc ends, so the fade-out can play.
		isShowEmoticons = !isShowEmoticons;
		if (isShowEmoticons)
		{
			root.SetActive(isShowEmoticons);
		}
		// Progress restarts from zero on every toggle, including a toggle made mid-animation.
		flowTime = 0f;
		alpha.from = ((!isShowEmoticons) ? 1 : 0);
		alpha.to = (isShowEmoticons ? 1 : 0);
		alpha.ResetToBeginning();
		alpha.duration = maxTime;
		alpha.enabled = true;
		positionTween.from = ((!isShowEmoticons) ? endPos : startPos);
		positionTween.to = ((!isShowEmoticons) ? startPos : endPos);
		positionTween.ResetToBeginning();
		positionTween.enabled = true;
		positionTween.duration = maxTime;
		if (openAnimationEnumerator != null)
		{
			StopCoroutine(openAnimationEnumerator);
		}
		openAnimationEnumerator = StartCoroutine(OpenAnimationProc());
	}

	private void OnFallbackPress(GameObject _object, bool _isPressed)
	{
		// A press on any object outside this panel's layer closes an open panel.
		if (_isPressed && _object.layer != base.gameObject.layer && isShowEmoticons)
		{
			CloseEmotion();
		}
	}

	public void OpenEmotionList()
	{
		if (!isShowEmoticons)
		{
			OnClickEmotion();
		}
	}

	public IEnumerator OpenAnimationProc()
	{
		// Steps 0.01 s at a time until flowTime reaches maxTime. fill is flowTime / maxTime
		// clamped to 0..1, mirrored when closing. With maxTime 2, after 0.5 s fill is 0.25 when
		// opening and 0.75 when closing.
		do
		{
			yield return MainSystem.WaitSceneCoroutine(0.01f);
			flowTime += 0.01f;
			fill = flowTime / maxTime;
			fill = Mathf.Clamp01(fill);
			if (!isShowEmoticons)
			{
				fill = 1f - fill;
			}
			SetPosition(fill);
		}
		while (!(maxTime <= flowTime));
		// Root is hidden only after the closing pass ends.
		if (!isShowEmoticons)
		{
			root.SetActive(isShowEmoticons);
		}
		openAnimationEnumerator = null;
	}

	public void SetPosition(float fill)
	{
		Vector3 zero = Vector3.zero;
		// Places button i at row i / buttonRow and column i % buttonRow, scaled by fill. With
		// buttonRow 2 and both paddings 150, button 3 sits at (150,150) when fully open and at
		// (75,75) at fill 0.5.
		for (int i = 0; i < buttons.Count; i++)
		{
			float num = buttonPadding_Y * (i / buttonRow);
			float num2 = buttonPadding_X * (float)(i % buttonRow);
			num2 *= fill;
			num *= fill;
			zero = Vector3.zero;
			zero.x = num2;
			zero.y = num;
			buttons[i].localPosition = zero;
		}
	}

	public void OnSelectEmoticonOthers(int type)
	{
		OnSelectEmoticonOthers(MainSystem.user.Usn, type);
	}

	public void ReceiveEmotionMessage(long uid, int type, int face, string param)
	{
		if (!GalacticDisplay.SettingsController.EmotesEnabled)
		{
			return;
		}
		// When the stack is full, the oldest bubble is told to Disable and this message waits in
		// messagePool until a slot frees.
		if (emotions.Count >= MaxMessage)
		{
			DisableHadeEmotion();
			EmotionInfo item = new EmotionInfo
			{
				uid = uid,
				type = type,
				face = face,
				param = param
			};
			messagePool.Enqueue(item);
			return;
		}
		Emotion emotion = null;
		emotion = ResourceManager.Instantiate(prefab).GetComponent<Emotion>();
		emotion.gameObject.SetActive(value: true);
		emotion.name = uniqNum.ToString();
		emotion.transform.parent = Pivot.transform;
		emotion.transform.localScale = Vector3.one;
		emotion.transform.localPosition = Vector3.zero;
		if (repositionEnumerator != null)
		{
			StopCoroutine(repositionEnumerator);
		}
		repositionEnumerator = StartCoroutine(Repotition());
		emotions.Enqueue(emotion);
		Color color = Color.white;
		// In no-leader modes the bubble is red for enemies and blue for allies. face is replaced
		// by a fixed id chosen by cardId / 1000: for example, 1005 gives 8002 and 2005 gives 8003.
		if (BattleEnumExtension.IsNoLeader(MainSystem.level.mode))
		{
			MatchUserData? outMUD = null;
			if (MainSystem.GetMatchUserData(uid, out outMUD))
			{
				color = ((outMUD.Value.team != UnitManager.MyTeam) ? Color.red : new Color(0f, 0.42f, 1f));
				face = ((outMUD.Value.cardId / 1000 != 1) ? 8003 : 8002);
			}
		}
		emotion.Init(face, type, param, DelayTime, color);
		uniqNum++;
	}

	public IEnumerator Repotition()
	{
		// Moves each Pivot child toward y = i * repositionPadding, counting i from the last child,
		// so the last child targets 0 and the one before it 170. Each 0.01 s step closes
		// repositionPercent of the remaining gap: at the first step that is 0.02 of 170, or 3.4.
		// The percent climbs toward 1 by the end.
		repositionTime = 0f;
		do
		{
			yield return StartCoroutine(TordeVia.SWCoroutineManager.WaitForSeconds(0.01f));
			repositionTime += 0.01f;
			repositionPercent = repositionTime / repositionMaxTime;
			Vector3 start = Vector3.zero;
			Vector3 newPosition = Vector3.zero;
			List<Transform> childList = Pivot.GetChildList();
			for (int i = 0; i < childList.Count; i++)
			{
				int index = childList.Count - i - 1;
				if (!(childList[index] == null))
				{
					newPosition = childList[index].localPosition;
					start.y = (float)i * repositionPadding;
					float num = start.y - childList[index].localPosition.y;
					newPosition.y += num * repositionPercent;
					childList[index].localPosition = newPosition;
				}
			}
		}
		while (!(repositionTime >= repositionMaxTime));
		repositionEnumerator = null;
	}

	public void DisableHadeEmotion()
	{
		if (emotions.Count > 0)
		{
			// Only marks the oldest bubble; it stays queued until OnRemoveHeadEmotion removes it.
			emotions.Peek().Disable();
		}
	}

	public void OnRemoveHeadEmotion()
	{
		if (emotions.Count > 0)
		{
			Emotion emotion = emotions.Dequeue();
			emotion.gameObject.SetActive(value: false);
			// Unparented before Destroy, which Unity applies only at frame end, so Pivot's child
			// list no longer includes it during restacking.
			emotion.transform.parent = null;
			UnityEngine.Object.Destroy(emotion.gameObject);
		}
		if (messagePool.Count > 0)
		{
			EmotionInfo emotionInfo = messagePool.Dequeue();
			// Replays one parked message into the freed slot.
			ReceiveEmotionMessage(emotionInfo.uid, emotionInfo.type, emotionInfo.face, emotionInfo.param);
		}
	}

	public void SetDisableButton()
	{
		isAbleSend = false;
		ChatBtnImage.color = new Color(0.5f, 0.5f, 0.5f);
	}

	public void LockEmotionBtn(float t)
	{
		blockGroup.SetActive(value: true);
		// t is the remaining cooldown: with blockTime 3, a t of 1.5 gives a fill of 0.5.
		float fillAmount = t / blockTime;
		blockProcImage.fillAmount = fillAmount;
	}

	public void UnlockEmotionBtn()
	{
		blockGroup.SetActive(value: false);
	}
}
