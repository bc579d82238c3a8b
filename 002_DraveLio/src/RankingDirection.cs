/*
 * Plays the rank-change animation and sends the ranking screen on. StartDireation reads the user's
 * pending TierMove and starts one coroutine for that case. Each coroutine locks camera events and
 * the back button, waits until the loading screen is gone, and waits the inspector delays. It then
 * spawns an effect with a sound and replaces the previous tier's sprites with the current tier's.
 * Tier codes are read as code / 100 for the tier and code % 100 for the grade. A tier-up or no
 * change ends by calling onEndDirection. Grade-up and both downward moves instead show a close
 * button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RankingDirection : MonoBehaviour
{
	/// <summary>
	/// up_delay1..3 are the waits of the tier-up sequence, in seconds: before the effect, before
	/// the old mark hides, and before the panel closes.
	/// </summary>
	[Header("  - 연출용 딜레이")]
	[Header("이펙트 생성 전 딜레이")]
	[SerializeField]
	private float up_delay1 = 1f;

	[Header("이펙트 생성 후 이전 등급 마크 사라지기 전 딜레이")]
	[SerializeField]
	private float up_delay2 = 1f;

	[Header("이전 등급 마크 사라지고 등급 정보창 보이기까지 딜레이")]
	[SerializeField]
	private float up_delay3 = 2f;

	[SerializeField]
	private Color DTC_UpTitleColor = Color.white;

	[SerializeField]
	private Color DTC_DownTitleColor = Color.white;

	/// <summary>
	/// DTC_delay1 is the wait before the effect in both close sequences, DTC_delay2 the wait before
	/// the sprite swap going up, and DTC_delay3 the wait going down.
	/// </summary>
	[Header("  - 연출용 딜레이")]
	[Header("이펙트 생성 전 딜레이")]
	[SerializeField]
	private float DTC_delay1 = 1f;

	[Header("상승 이펙트 생성 후 이전 등급 마크 사라지기 전 딜레이")]
	[SerializeField]
	private float DTC_delay2 = 1f;

	[Header("하락 이펙트 생성 후 이전 등급 마크 사라지기 전 딜레이")]
	[SerializeField]
	private float DTC_delay3 = 0.2f;

	/// <summary>
	/// Handle from DisableCameraEventScope.Lock; it is null whenever no lock is held.
	/// </summary>
	private System.IDisposable disableCameraEvent;

	public System.Action onEndDirection;

	private bool _isDirection;

	private DelayedData.TIER_MOVE mode;

	/// <summary>
	/// Current tier code, -1 until StartDireation sets it.
	/// </summary>
	private int tier = -1;

	public bool IsDirection => _isDirection;

	/// <summary>
	/// When set, a call with playTierMove overwrites the user's pending TierMove with testMode
	/// before it is read.
	/// </summary>
	[Header("Test")]
	public bool isTestMode;

	public DelayedData.TIER_MOVE testMode = DelayedData.TIER_MOVE.TIER_UP;

	[Header("DirectionToInfoUI")]
	[SerializeField]
	private Transform DTI_EffectRoot;

	[SerializeField]
	private GameObject DTI_EffectPrefab;

	[SerializeField]
	private AudioClip DTC_EffectAudio;

	/// <summary>
	/// Sprites found in the spawned tier-up effect: index 0 gets the tier mark and index 1 the
	/// grade.
	/// </summary>
	private UISprite[] _DTI_EffectTierSprites;

	[SerializeField]
	private GameObject DTI_Toggle;

	[SerializeField]
	private UISprite DTI_TierMarkSprite;

	[SerializeField]
	private UISprite DTI_TierGradeSprite;

	[SerializeField]
	private UILabel DTI_TitleLabel;

	[SerializeField]
	[Header("DirectionToClose")]
	private GameObject DTC_UpEffectPrefab;

	[SerializeField]
	private AudioClip DTC_UpEffectAudio;

	[SerializeField]
	private GameObject DTC_DownEffectPrefab;

	[SerializeField]
	private AudioClip DTC_TierDownEffectAudio;

	[SerializeField]
	private AudioClip DTC_GradeDownEffectAudio;

	[SerializeField]
	private GameObject DTC_Toggle;

	[SerializeField]
	private UISprite DTC_TierMarkSprite;

	[SerializeField]
	private UISprite DTC_TierGradeSprite;

	[SerializeField]
	private UILabel DTC_TitleLabel;

	[SerializeField]
	private GameObject DTC_CloseBtnToggle;

	private void LockCameraEvent()
	{
		disableCameraEvent = DisableCameraEventScope.Lock();
		BackButtonScope.Use = false;
	}

	/// <summary>
	/// Can be called more than once: it disposes the lock only while held, but always turns the
	/// back button back on.
	/// </summary>
	private void ReleaseCameraEvent()
	{
		if (disableCameraEvent != null)
		{
			disableCameraEvent.Dispose();
			disableCameraEvent = null;
		}
		BackButtonScope.Use = true;
	}

	/// <summary>
	/// With playTierMove false the mode is NONE, which waits one frame and then calls
	/// onEndDirection.
	/// </summary>
	public void StartDireation(int _tier, bool playTierMove)
	{
		if (isTestMode & playTierMove)
		{
			MainSystem.user.Delayed.TierMove = testMode;
		}
		mode = (playTierMove ? MainSystem.user.Delayed.TierMove : DelayedData.TIER_MOVE.NONE);
		tier = _tier;
		NGUITools.SetActiveSelf(base.gameObject, state: true);
		switch (mode)
		{
		case DelayedData.TIER_MOVE.NONE:
			StartCoroutine(OnNormalToInfoUI());
			break;
		case DelayedData.TIER_MOVE.TIER_UP:
			StartCoroutine(OnDirectionToInfoUI());
			break;
		case DelayedData.TIER_MOVE.GRADE_UP:
			StartCoroutine(OnDirectionToClose_Up());
			break;
		case DelayedData.TIER_MOVE.TIER_DOWN:
		case DelayedData.TIER_MOVE.GRADE_DOWN:
			StartCoroutine(OnDirectionToClose_Down(mode));
			break;
		}
		// Set after the coroutine starts. Every coroutine yields before clearing the flag, so this
		// true is not overwritten within the same call.
		_isDirection = true;
	}

	private IEnumerator OnNormalToInfoUI(DelayedData.TIER_MOVE _tireMove = DelayedData.TIER_MOVE.NONE)
	{
		LockCameraEvent();
		yield return null;
		if (onEndDirection != null)
		{
			onEndDirection();
		}
		_isDirection = false;
		ReleaseCameraEvent();
	}

	/// <summary>
	/// Returns 0 when there is no next tier; GetPrevTier does the same for the previous one.
	/// </summary>
	private int GetNextTier(int _tierCode)
	{
		int result = 0;
		TierProperty nextTier = GameBridge.GetNextTier(_tierCode);
		if (nextTier != null)
		{
			result = (int)(TORRALOR.NmValue<int, long>)nextTier.TIER_CODE;
		}
		return result;
	}

	private int GetPrevTier(int _tierCode)
	{
		int result = 0;
		TierProperty prevTier = GameBridge.GetPrevTier(_tierCode);
		if (prevTier != null)
		{
			result = (int)(TORRALOR.NmValue<int, long>)prevTier.TIER_CODE;
		}
		return result;
	}

	/// <summary>
	/// The panel opens on the previous tier. The effect appears showing the new tier, the old mark
	/// hides, the panel closes, the callback fires, and the lock is released one frame later.
	/// </summary>
	private IEnumerator OnDirectionToInfoUI()
	{
		LockCameraEvent();
		NGUITools.SetActiveSelf(DTI_Toggle, state: true);
		// A code of 302 shows tier 3, grade 2.
		int _tier = GetPrevTier(tier);
		DTI_TierMarkSprite.spriteName = StringTable.GetTierSprite(_tier / 100);
		DTI_TierGradeSprite.spriteName = StringTable.GetTierGradeSprite(_tier / 100, _tier % 100);
		DTI_TitleLabel.text = StringTable.Get("TIER_UP");
		while (Loading.IsVisibleCachedGameObject)
		{
			yield return null;
		}
		yield return new WaitForSeconds(up_delay1);
		GameObject effect = Object.Instantiate(DTI_EffectPrefab, DTI_EffectRoot);
		AudioManager.PlaySFX2D(DTC_EffectAudio, AudioLoopType.NonLoop);
		_DTI_EffectTierSprites = effect.GetComponentsInChildren<UISprite>(includeInactive: true);
		// Relies on the effect prefab holding at least two UISprites, with the mark first and the
		// grade second in hierarchy order.
		if (_DTI_EffectTierSprites != null)
		{
			_DTI_EffectTierSprites[0].spriteName = StringTable.GetTierSprite(tier / 100);
			_DTI_EffectTierSprites[1].spriteName = StringTable.GetTierGradeSprite(tier / 100, tier % 100);
		}
		yield return new WaitForSeconds(up_delay2);
		NGUITools.SetActiveSelf(DTI_TierMarkSprite.gameObject, state: false);
		yield return new WaitForSeconds(up_delay3);
		NGUITools.SetActiveSelf(DTI_Toggle, state: false);
		if (onEndDirection != null)
		{
			onEndDirection();
		}
		_isDirection = false;
		yield return null;
		ReleaseCameraEvent();
	}

	/// <summary>
	/// Starts from the previous grade and swaps to the current one after DTC_delay2. It leaves the
	/// close button visible and does not call onEndDirection.
	/// </summary>
	private IEnumerator OnDirectionToClose_Up()
	{
		LockCameraEvent();
		NGUITools.SetActiveSelf(DTC_Toggle, state: true);
		int _tier = GetPrevTier(tier);
		DTC_TierMarkSprite.spriteName = StringTable.GetTierSprite(_tier / 100);
		DTC_TierGradeSprite.spriteName = StringTable.GetTierGradeSprite(_tier / 100, _tier % 100);
		DTC_TitleLabel.text = StringTable.Get("TIER_DIVISION_UP");
		DTC_TitleLabel.color = DTC_UpTitleColor;
		while (Loading.IsVisibleCachedGameObject)
		{
			yield return null;
		}
		yield return new WaitForSeconds(DTC_delay1);
		Object.Instantiate(DTC_UpEffectPrefab, DTC_TierMarkSprite.transform.parent);
		AudioManager.PlaySFX2D(DTC_UpEffectAudio, AudioLoopType.NonLoop);
		yield return new WaitForSeconds(DTC_delay2);
		DTC_TierMarkSprite.spriteName = StringTable.GetTierSprite(tier / 100);
		DTC_TierGradeSprite.spriteName = StringTable.GetTierGradeSprite(tier / 100, tier % 100);
		NGUITools.SetActiveSelf(DTC_CloseBtnToggle, state: true);
		_isDirection = false;
		ReleaseCameraEvent();
	}

	private IEnumerator OnDirectionToClose_Down(DelayedData.TIER_MOVE modeType)
	{
		LockCameraEvent();
		NGUITools.SetActiveSelf(DTC_Toggle, state: true);
		// Moving down, the earlier rank is the next tier above the current code.
		int _tier = GetNextTier(tier);
		DTC_TierMarkSprite.spriteName = StringTable.GetTierSprite(_tier / 100);
		DTC_TierGradeSprite.spriteName = StringTable.GetTierGradeSprite(_tier / 100, _tier % 100);
		AudioClip _clip = null;
		// The title text and sound depend on the downward mode; any other value leaves the title
		// unchanged and the clip null.
		switch (modeType)
		{
		case DelayedData.TIER_MOVE.TIER_DOWN:
			DTC_TitleLabel.text = StringTable.Get("TIER_DOWN");
			_clip = DTC_TierDownEffectAudio;
			break;
		case DelayedData.TIER_MOVE.GRADE_DOWN:
			DTC_TitleLabel.text = StringTable.Get("TIER_DIVISION_DOWN");
			_clip = DTC_GradeDownEffectAudio;
			break;
		}
		DTC_TitleLabel.color = DTC_DownTitleColor;
		while (Loading.IsVisibleCachedGameObject)
		{
			yield return null;
		}
		yield return new WaitForSeconds(DTC_delay1);
		Object.Instantiate(DTC_DownEffectPrefab, DTC_TierMarkSprite.transform.parent);
		AudioManager.PlaySFX2D(_clip, AudioLoopType.NonLoop);
		yield return new WaitForSeconds(DTC_delay3);
		DTC_TierMarkSprite.spriteName = StringTable.GetTierSprite(tier / 100);
		DTC_TierGradeSprite.spriteName = StringTable.GetTierGradeSprite(tier / 100, tier % 100);
		NGUITools.SetActiveSelf(DTC_CloseBtnToggle, state: true);
		_isDirection = false;
		ReleaseCameraEvent();
	}

	/// <summary>
	/// Deactivating the object stops a running coroutine before it releases the lock, so the lock
	/// is released here.
	/// </summary>
	private void OnDisable()
	{
		ReleaseCameraEvent();
	}
}
