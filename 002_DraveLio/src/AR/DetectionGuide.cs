/*
 * Drives the on-screen guide shown while BattleViewer searches for a floor. StartDetection starts
 * a looping phone animation and a loop that eases the progress bar toward the value UpdateProgress
 * sets. A detected update starts a delayed fade that stops both loops and shows the restart and
 * confirm toggles before IsDetectionComplete turns true. PlayFlash then plays the flash with
 * vibration and sound, and OnConfirmClick sets the selection flag BattleViewer waits on. Init must
 * follow instantiation to anchor the root and reset the flags.
 */
using System;

using UnityEngine;
using System.Collections;

namespace AR
{
	public class DetectionGuide : MonoBehaviour
	{
		private void Awake()
		{
			progressSlider.fillAmount = 0f;
			fadeoutWidget.alpha = 1f;
			phoneTransform.localPosition = Vector3.zero;
			restartToggle.SetActive(false);
			confirmToggle.SetActive(false);
			pauseToggle.SetActive(false);
		}

		public void Init()
		{
			rootWidget.SetAnchor(MainSystem.ui.current.gameObject, 0f, 0f, 1f, 1f);

			flashTween.Sample(1f, true);

			isDetectionComplete = false;
			isSelectionComplete = false;
		}

		public void StartDetection()
		{
			rotatePhoneCoroutine = StartCoroutine(RotatePhoneAsync());
			updateProgressCoroutine = StartCoroutine(UpdateProgressAsync());
		}

		/// <summary>
		/// After phoneFirstTime seconds the phone spirals out: the radius grows to phoneMaxRadius
		/// over phoneSecondTime seconds while it turns phoneAngleSpeed degrees per second about Z.
		/// With the defaults it reaches 75 after one second and circles every two seconds.
		/// </summary>
		private IEnumerator RotatePhoneAsync()
		{
			yield return new WaitForSecondsRealtime(phoneFirstTime);

			while( true )
			{
				phoneRadius += phoneMaxRadius * ( Time.unscaledDeltaTime / phoneSecondTime );
				phoneRadius = Mathf.Clamp(phoneRadius, 0f, phoneMaxRadius);

				phoneAngle += phoneAngleSpeed * Time.unscaledDeltaTime;
				phoneAngle %= 360f;

				Quaternion _rotation = Quaternion.AngleAxis(phoneAngle, new Vector3(0f, 0f, 1f));
				phoneTransform.localPosition = _rotation * new Vector3(phoneRadius, 0f, 0f);

				yield return null;
			}
		}

		/// <summary>
		/// Each frame closes the fraction unscaledDeltaTime / progressTime of the gap and snaps
		/// when it is under 0.001; with progressTime 0.5 at 60 fps that is about 3.3% of the gap
		/// per frame.
		/// </summary>
		private IEnumerator UpdateProgressAsync()
		{
			while( true )
			{
				float _diff = progressValue - progressSlider.fillAmount;

				if( Mathf.Abs(_diff) < 0.001f )
				{
					progressSlider.fillAmount = progressValue;
				}
				else
				{
					progressSlider.fillAmount += _diff * ( Time.unscaledDeltaTime / progressTime );
				}

				yield return null;
			}
		}

		public void UpdateProgress(bool _isDetected, float _value)
		{
			if( !_isDetected )
			{
				// Undetected progress is capped at 0.9, so the bar fills completely only after
				// detection.
				progressValue = Mathf.Clamp(_value, 0f, 0.9f);
			}
			else
			{
				progressValue = _value;

				StartCoroutine(FadeoutAsync());
			}
		}

		public void PlayFlash()
		{
			flashTween.Play(true);
			flashTween.ResetToBeginning();

			#pragma warning disable 618
			Handheld.Vibrate();
			#pragma warning restore 618

			AudioManager.PlaySFX2D(flashAudioClip, AudioLoopType.NonLoop);
		}

		public bool IsFlashFadeInComplete()
		{
			// Fade-in counts as done once the tween factor reaches the time of the curve's second
			// key, so the curve needs at least two keys.
			return flashTween.tweenFactor >= flashTween.animationCurve.keys[1].time;
		}

		/// <summary>
		/// After fadeoutFirstTime seconds, alpha falls linearly to 0 over fadeoutSecondTime
		/// seconds, using unscaled time so a paused timescale does not stall it.
		/// </summary>
		private IEnumerator FadeoutAsync()
		{
			yield return new WaitForSecondsRealtime(fadeoutFirstTime);

			float _t = 0f;
			while( true )
			{
				fadeoutWidget.alpha = 1f - _t / fadeoutSecondTime;

				if( _t > fadeoutSecondTime )
				{
					break;
				}

				yield return null;

				_t += Time.unscaledDeltaTime;
			}

			if( rotatePhoneCoroutine != null )
			{
				StopCoroutine(rotatePhoneCoroutine);
			}

			if( updateProgressCoroutine != null )
			{
				StopCoroutine(updateProgressCoroutine);
			}

			restartToggle.SetActive(true);
			confirmToggle.SetActive(true);

			isDetectionComplete = true;
		}

		public bool IsDetectionComplete()
		{
			return isDetectionComplete;
		}

		public bool IsSelectionComplete()
		{
			return isSelectionComplete;
		}

		public void OnPauseClick()
		{
			pauseToggle.SetActive(true);
		}

		public void OnResumeClick()
		{
			pauseToggle.SetActive(false);
		}

		public void OnExitClick()
		{
			if( OnExitClickEvent != null )
			{
				OnExitClickEvent();
			}
		}

		/// <summary>
		/// Restarts the AR session and detection without destroying, unless the AR controller
		/// reports an interruption; the restart's FinishSession destroys this guide.
		/// </summary>
		public void OnRelocalizeClick()
		{
			BattleViewer _viewer = BattleViewer.GetInstance();

			if( !ARController.GetInstance().IsInterrupted() )
			{
				_viewer.FinishSession(false);
				_viewer.StartSession();
				_viewer.StartDetection();
			}
		}

		public void OnConfirmClick()
		{
			isSelectionComplete = true;
		}

		//========================================
		// 変数
		//========================================
	#pragma warning disable 169, 414

		[SerializeField]
		private UIWidget rootWidget;

		[SerializeField]
		private UISprite progressSlider;

		[SerializeField]
		private UIWidget fadeoutWidget;

		[SerializeField]
		private Transform phoneTransform;

		[SerializeField]
		private UITweener flashTween;

		[SerializeField]
		private AudioClip flashAudioClip;

		[SerializeField]
		private GameObject restartToggle;

		[SerializeField]
		private GameObject confirmToggle;

		[SerializeField]
		private GameObject pauseToggle;

		[SerializeField]
		private float progressTime = 0.5f;

		private float progressValue;

		[SerializeField]
		private float fadeoutFirstTime = 0.5f;

		[SerializeField]
		private float fadeoutSecondTime = 0.5f;

		[SerializeField]
		private float phoneFirstTime = 1f;

		[SerializeField]
		private float phoneSecondTime = 1f;

		[SerializeField]
		private float phoneMaxRadius = 75f;

		[SerializeField]
		private float phoneAngleSpeed = 180f;

		private float phoneAngle;

		private float phoneRadius;

	#pragma warning restore 169, 414

		//========================================
		// 変数(2)
		//========================================
		private bool isDetectionComplete;

		private bool isSelectionComplete;

		private Coroutine rotatePhoneCoroutine;

		private Coroutine updateProgressCoroutine;

		/// <summary>
		/// BattleViewer subscribes AbortDetection here.
		/// </summary>
		public event Action OnExitClickEvent;
	}
}
