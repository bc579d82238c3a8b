/*
 * Singleton loading overlay with a small spinner and a full-screen cover that fades by sliding the
 * sprite and its panel clip offset one panel width sideways. LoadingScope counts spinner requests
 * so nested users share one spinner. At most one fade runs at a time: its handle sits in
 * fadeRoutine, a new fade kills the old one, and the kill callback hides the cover. A fade-out
 * raises fadeOutStart and fadeOutEnd around its slide.
 */
using TordeVia;
using UnityEngine;

public class Loading : MonoBehaviour
{
	public delegate void CallbackFadeOut();

	/// <summary>
	/// Lock shows the spinner and counts up, Dispose counts down and hides it at zero, so with two
	/// nested locks only the second Dispose hides it; Clear drops all locks at once.
	/// </summary>
	public struct LoadingScope : System.IDisposable
	{
		private static int count;

		public static LoadingScope Lock()
		{
			ShowLoading(show: true);
			count++;
			return default(LoadingScope);
		}

		public void Dispose()
		{
			if (--count <= 0)
			{
				ShowLoading(show: false);
			}
		}

		public static void Clear()
		{
			count = 0;
			ShowLoading(show: false);
		}
	}

	private static Loading instance;

	public const float fadeTime = 0.5f;

	[SerializeField]
	private UIPanel panel;

	[SerializeField]
	private WaitForDownloading downloading;

	public UISprite SamllIndicator;

	public UISprite ScreenFadeEffect;

	public static event CallbackFadeOut fadeOutStart;

	public static event CallbackFadeOut fadeOutEnd;

	public static bool IsVisibleFade
	{
		get
		{
			if (instance == null)
			{
				return false;
			}
			return instance.ScreenFadeEffect.gameObject.activeSelf;
		}
	}

	/// <summary>
	/// Short-circuits, so instance is read only after IsVisibleFade found it non-null.
	/// </summary>
	public static bool IsVisibleCachedGameObject => IsVisibleFade && instance.ScreenFadeEffect.cachedGameObject.activeSelf;

	public static SWCoroutine fadeRoutine { get; private set; }

	public static WaitForDownloading Downloading => instance.downloading;

	private void Awake()
	{
		instance = this;
		SamllIndicator.cachedGameObject.SetActive(value: false);
		ScreenFadeEffect.cachedGameObject.SetActive(value: false);
		downloading.gameObject.SetActive(value: false);
	}

	/// <summary>
	/// Sizes the clip region past the screen in UIRoot units: 1920x1080 with an activeHeight of 720
	/// gives width 1280 + 100 = 1380 and height 721; that width is the distance each fade slides.
	/// </summary>
	private void Start()
	{
		UIRoot uIRoot = NGUITools.FindInParents<UIRoot>(base.gameObject);
		if (uIRoot != null)
		{
			float num = uIRoot.activeHeight + 1;
			float num2 = Screen.width * uIRoot.activeHeight / Screen.height + 100;
			Vector4 baseClipRegion = panel.baseClipRegion;
			baseClipRegion.z = num2;
			baseClipRegion.w = num;
			panel.baseClipRegion = baseClipRegion;
		}
	}

	private void OnDestroy()
	{
		instance = null;
		fadeRoutine = null;
	}

	public static void ShowLoading(bool show)
	{
		if (!(instance == null))
		{
			instance.SamllIndicator.cachedGameObject.SetActive(show);
		}
	}

	/// <summary>
	/// Cancels any running fade, then shows or hides the cover at its unshifted, fully covering
	/// position.
	/// </summary>
	public static void ShowFade(bool show)
	{
		if (!(instance == null))
		{
			if (fadeRoutine != null)
			{
				MainSystem.KillSystemCoroutine(fadeRoutine);
				fadeRoutine = null;
			}
			instance.panel.clipOffset = Vector2.zero;
			instance.ScreenFadeEffect.cachedTransform.localPosition = Vector3.zero;
			instance.ScreenFadeEffect.cachedGameObject.SetActive(show);
		}
	}

	public static SWCoroutine FadeInTransition(float stayTime = 0f, float fadeTime = 0.5f, bool showLoading = true)
	{
		if (instance == null)
		{
			return null;
		}
		if (fadeRoutine != null)
		{
			MainSystem.KillSystemCoroutine(fadeRoutine);
		}
		// The callback runs only when the routine is stopped before its end (a later fade or
		// ShowFade takes over); a finished fade-in leaves the screen covered for the next fade-out.
		fadeRoutine = MainSystem.RunSystemCoroutine(_FadeInTransitionImpl(stayTime, fadeTime, showLoading), delegate
		{
			fadeRoutine = null;
			ShowFade(show: false);
		});
		return fadeRoutine;
	}

	/// <summary>
	/// Same kill-and-replace handling as FadeInTransition.
	/// </summary>
	public static SWCoroutine FadeOutTransition(float stayTime = 0f, float fadeTime = 0.5f, bool showLoading = false)
	{
		if (instance == null)
		{
			return null;
		}
		if (fadeRoutine != null)
		{
			MainSystem.KillSystemCoroutine(fadeRoutine);
		}
		fadeRoutine = MainSystem.RunSystemCoroutine(_FadeOutTransitionImpl(stayTime, fadeTime, showLoading), delegate
		{
			fadeRoutine = null;
			ShowFade(show: false);
		});
		return fadeRoutine;
	}

	/// <summary>
	/// Slides the cover in from one width to the left until it reaches zero. Each frame moves size
	/// * min(dt, 1/30) / fadeTime: for 1380 at 60 fps and 0.5 s that is 46, about 30 frames; slower
	/// frames are capped, stretching the fade.
	/// </summary>
	private static System.Collections.IEnumerator _FadeInTransitionImpl(float stayTime, float fadeTime, bool showLoading)
	{
		float size = instance.panel.baseClipRegion.z;
		instance.panel.clipOffset = new Vector2(0f - size, 0f);
		instance.ScreenFadeEffect.cachedTransform.localPosition = new Vector3(0f - size, 0f, 0f);
		instance.ScreenFadeEffect.cachedGameObject.SetActive(value: true);
		float speed = 1f / fadeTime;
		while (instance.panel.clipOffset.x < 0f)
		{
			yield return null;
			float num = size * Mathf.Min(TimerManager.deltaTime, 1f / 30f) * speed;
			instance.panel.clipOffset += new Vector2(num, 0f);
			instance.ScreenFadeEffect.cachedTransform.localPosition += new Vector3(num, 0f, 0f);
			if (instance.panel.clipOffset.x > 0f)
			{
				instance.panel.clipOffset = Vector2.zero;
				instance.ScreenFadeEffect.cachedTransform.localPosition = Vector3.zero;
			}
		}
		// Optionally holds the covered screen with the spinner kept on by a LoadingScope; the
		// cover stays shown afterwards for a later fade-out.
		if (stayTime > 0f)
		{
			SWCoroutine wait = MainSystem.WaitSystemCoroutine(stayTime);
			if (showLoading)
			{
				using (LoadingScope.Lock())
				{
					yield return wait;
				}
			}
			else
			{
				yield return wait;
			}
		}
		fadeRoutine = null;
	}

	/// <summary>
	/// Raises fadeOutStart, shows the cover at zero, waits, slides it one width to the left, then
	/// raises fadeOutEnd and hides it.
	/// </summary>
	private static System.Collections.IEnumerator _FadeOutTransitionImpl(float stayTime, float fadeTime, bool showLoading)
	{
		Loading.fadeOutStart?.Invoke();
		float size = instance.panel.baseClipRegion.z;
		instance.panel.clipOffset = Vector2.zero;
		instance.ScreenFadeEffect.cachedTransform.localPosition = Vector3.zero;
		instance.ScreenFadeEffect.cachedGameObject.SetActive(value: true);
		if (stayTime > 0f)
		{
			SWCoroutine wait = MainSystem.WaitSystemCoroutine(stayTime);
			if (showLoading)
			{
				using (LoadingScope.Lock())
				{
					yield return wait;
				}
			}
			else
			{
				yield return wait;
			}
		}
		float speed = 1f / fadeTime;
		while (instance.panel.clipOffset.x > 0f - size)
		{
			yield return null;
			float num = size * Mathf.Min(TimerManager.deltaTime, 1f / 30f) * speed;
			instance.panel.clipOffset -= new Vector2(num, 0f);
			instance.ScreenFadeEffect.cachedTransform.localPosition -= new Vector3(num, 0f, 0f);
			if (instance.panel.clipOffset.x < 0f - size)
			{
				instance.panel.clipOffset = new Vector2(0f - size, 0f);
				instance.ScreenFadeEffect.cachedTransform.localPosition = new Vector3(0f - size, 0f, 0f);
			}
		}
		Loading.fadeOutEnd?.Invoke();
		fadeRoutine = null;
		ShowFade(show: false);
	}
}
