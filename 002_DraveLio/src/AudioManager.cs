/*
 * Runs the game's audio from one singleton object that acts as the listener. That object carries
 * two non-spatial AudioSources: the required one for one-shot effects and an added one for
 * background music. Both volumes are read lazily from PlayerPrefs and written back on change.
 * Music changes go through coroutines: StopBGM fades the current track out and raises isStopping,
 * and PlayBGMAsync waits for that flag to clear before starting and fading in the new clip. A
 * polling loop re-applies the music volume when no fade runs. Looping or positioned effects use
 * pooled prefab objects that return to the pool once they stop.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using TordeVia;

[RequireComponent(typeof(AudioSource))]
[RequireComponent(typeof(AudioListener))]
public class AudioManager : SingletonHideInstance<AudioManager>
{
    /// <summary>
    /// Length in seconds of both the music fade-in and the fade-out.
    /// </summary>
    private const float fadeTime = 0.5f;
    private const float baseListenerVoluem = 1f;
    /// <summary>
    /// Minimum gap per clip between non-looping one-shots in PlaySFX(AudioSource, AudioClip, ...).
    /// </summary>
    private const float sfxPlayTermTime = 0.1f;

    /// <summary>
    /// Maps each clip to the earliest Time.time at which it may play again. The map is static, so
    /// OnDestroy and ResetData clear it.
    /// </summary>
    private static Dictionary<AudioClip, float> sfxAudioClipDic = new Dictionary<AudioClip, float>();
    /// <summary>
    /// A null value means the setting has not yet been read from PlayerPrefs. The getters fill it
    /// on first access.
    /// </summary>
    private static float? mBgmVolume = null;
    private static float? mSfxVolume = null;
    private static bool mVideoRecording = false;
    /// <summary>
    /// The curve used by AcceptAudioListenerCurve. PlayAudioListenerCurve replaces it before each
    /// run.
    /// </summary>
    private static AnimationCurve listenerVolumeCurve = null;

    private AudioSource sfxPlayer;
    private AudioSource bgmPlayer;
    private Transform mTrans;
    /// <summary>
    /// When this is set, LateUpdate moves the listener object onto this transform every frame.
    /// </summary>
    private Transform followT;
    /// <summary>
    /// Only one fade-in and one fade-out handle is kept. CheckOtherAudioRoutine leaves the volume
    /// alone while either is non-null, and each coroutine nulls its own handle when it ends.
    /// </summary>
    private SWCoroutine playRoutine;
    private SWCoroutine stopRoutine;
    /// <summary>
    /// True from the start of StopBGMAsync until its fade reaches zero. PlayBGMAsync spins on this
    /// flag, and PlayBGM uses it so it does not ignore a replay request for a clip that is fading
    /// out.
    /// </summary>
    private bool isStopping;
    private SWCoroutine listenerVolumeRoutine;

    /// <summary>
    /// Caches base.transform after the first access.
    /// </summary>
    private new Transform transform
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

    public static float sfxVolume
    {
        get
        {
            if (!mSfxVolume.HasValue)
            {
                mSfxVolume = PlayerPrefs.GetFloat("sfxVolume", 1f);
            }
            return mSfxVolume.Value;
        }
        // The value is clamped to 0..1 before it is cached and saved. It is also pushed to
        // NGUITools.soundVolume, which is the volume PlaySFX2D's NGUITools.PlaySound path reads.
        set
        {
            mSfxVolume = Mathf.Clamp01(value);
            PlayerPrefs.SetFloat("sfxVolume", Mathf.Clamp01(mSfxVolume.Value));
            NGUITools.soundVolume = mSfxVolume.Value;
        }
    }

    public static bool isBgmVolumeMute
    {
        get { return false; }
        set { }
    }

    /// <summary>
    /// Gives 0 while GameBridge.CheckOtherAudioPlaying() is true or videoRecording is on, otherwise
    /// 1. Music goes fully silent in those cases, but the stored setting is kept.
    /// </summary>
    private static float otherAudioVolumeWeight
    {
        get
        {
            if (GameBridge.CheckOtherAudioPlaying() || mVideoRecording)
            {
                return 0f;
            }
            return 1f;
        }
    }

    public static float bgmVolume
    {
        get
        {
            if (!mBgmVolume.HasValue)
            {
                mBgmVolume = PlayerPrefs.GetFloat("bgmVolume", 1f);
            }
            // The returned value already includes the weight, so every place that assigns
            // bgmVolume to the player inherits the mute.
            return mBgmVolume.Value * otherAudioVolumeWeight;
        }
        set
        {
            mBgmVolume = Mathf.Clamp01(value);
            PlayerPrefs.SetFloat("bgmVolume", mBgmVolume.Value);
            // This reads instance, so the setter expects the singleton to exist.
            if (null != instance.bgmPlayer)
            {
                instance.bgmPlayer.volume = mBgmVolume.Value * otherAudioVolumeWeight;
            }
        }
    }

    public static bool videoRecording
    {
        get { return mVideoRecording; }
        set { mVideoRecording = value; }
    }

    /// <summary>
    /// Awake runs after base.Awake so that instance is set before the players are built. Both
    /// players get spatialBlend 0, which makes them ignore the listener's position.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        NGUITools.soundVolume = sfxVolume;

        sfxPlayer = GetComponent<AudioSource>();
        sfxPlayer.spatialize = false;
        sfxPlayer.spatialBlend = 0f;
        sfxPlayer.playOnAwake = false;

        bgmPlayer = gameObject.AddComponent<AudioSource>();
        bgmPlayer.spatialize = false;
        bgmPlayer.spatialBlend = 0f;
        bgmPlayer.playOnAwake = false;
        bgmPlayer.volume = bgmVolume;

        // Resets any listener volume that a curve left behind.
        AudioListener.volume = baseListenerVoluem;
        StartCoroutine(CheckOtherAudioRoutine());
    }

    /// <summary>
    /// Every 0.5 seconds this re-applies bgmVolume, so the other-audio and recording weight takes
    /// effect without a setter call. It skips while a fade coroutine owns the volume, so it does
    /// not fight the fade.
    /// </summary>
    private IEnumerator CheckOtherAudioRoutine()
    {
        while (true)
        {
            if (playRoutine == null && stopRoutine == null)
            {
                bgmPlayer.volume = bgmVolume;
            }
            yield return StartCoroutine(SWCoroutineManager.WaitForSeconds(0.5f));
        }
    }

    /// <summary>
    /// This runs in LateUpdate so the listener follows the target after that target has moved this
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        if (followT != null)
        {
            transform.position = followT.position;
        }
    }

    protected override void OnDestroy()
    {
        base.OnDestroy();
        sfxAudioClipDic.Clear();
    }

    public static void ResetData()
    {
        sfxAudioClipDic.Clear();
    }

    public static bool GetVideoRecording()
    {
        return videoRecording;
    }

    public static void SetVideoRecording(bool b)
    {
        videoRecording = b;
    }

    public static void SetFollowTransform(Transform trans)
    {
        if (instance == null)
        {
            return;
        }

        instance.followT = trans;

        if (instance.followT != null)
        {
            instance.transform.position = instance.followT.position;
            // The listener turns 180° about Y when UnitManager.MyTeam is Dark, so 3D effects are
            // heard relative to that facing. A null target puts the listener back at the origin
            // with no rotation.
            instance.transform.rotation = Quaternion.Euler(0f, UnitManager.MyTeam == TeamType.Dark ? 180f : 0f, 0f);
            return;
        }

        instance.transform.position = Vector3.zero;
        instance.transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// This overload plays through the caller's source. It returns early only when sfxVolume is
    /// exactly 0, or when the source or clip is null.
    /// </summary>
    public static void PlaySFX(AudioSource audioSource, AudioClip audioClip, AudioLoopType loop = AudioLoopType.NonLoop, AnimationCurve newListenerVolumeCurve = null, float curveTIme = 0f)
    {
        if (sfxVolume == 0f || null == audioSource || null == audioClip)
        {
            return;
        }

        // Loop, or Previous on a source that is already looping, creates a pooled looping 3D
        // object at the source's position. That path is not throttled.
        if (loop == AudioLoopType.Loop || (loop == AudioLoopType.Previous && audioSource.loop))
        {
            MakeAndPlaySFX(audioSource, audioClip, true, audioSource.gameObject.transform.position, true);
            return;
        }

        // Example: a play at Time.time 5.00 stores 5.10. A call at 5.05 or at exactly 5.10 is
        // skipped, because the stored time must be strictly less than Time.time. A call at 5.11
        // plays and stores 5.21.
        if (!sfxAudioClipDic.ContainsKey(audioClip) || sfxAudioClipDic[audioClip] < Time.time)
        {
            if (!sfxAudioClipDic.ContainsKey(audioClip))
            {
                sfxAudioClipDic.Add(audioClip, Time.time + sfxPlayTermTime);
            }
            else
            {
                sfxAudioClipDic[audioClip] = Time.time + sfxPlayTermTime;
            }

            // With a curve, this source ignores AudioListener.volume, so the curve dims everything
            // else while this clip stays at sfxVolume. Without a curve, the flag is set back to
            // false.
            audioSource.ignoreListenerVolume = newListenerVolumeCurve != null;
            audioSource.PlayOneShot(audioClip, sfxVolume);

            if (newListenerVolumeCurve != null && curveTIme > 0f)
            {
                PlayAudioListenerCurve(newListenerVolumeCurve, curveTIme);
            }
        }
    }

    /// <summary>
    /// Takes a 3d_sfx or 2d_sfx prefab from GameObjectPool. The object is parented under the
    /// source's object, or under the manager when the source is null. The method returns null for a
    /// null clip or a prefab without an AudioSource.
    /// </summary>
    private static AudioSource MakeAndPlaySFX(AudioSource source, AudioClip clip, bool is3D, Vector3 pos, bool loop)
    {
        if (clip == null)
        {
            return null;
        }

        GameObject sfxObject = GameObjectPool.New(ResourceManager.Load(string.Format("audio/{0}_sfx.prefab", is3D ? "3d" : "2d"), false), null, false);
        sfxObject.name = clip.name;
        sfxObject.SetParent(source != null ? source.gameObject : instance.gameObject);
        sfxObject.transform.position = pos;

        AudioSource sfxSource = sfxObject.GetComponent<AudioSource>();
        if (sfxSource == null)
        {
            return null;
        }

        sfxSource.clip = clip;
        sfxSource.volume = sfxVolume;
        sfxSource.loop = loop;
        // Play(true) attaches AudioSourceDestroyer, which returns the object to the pool once it
        // stops playing.
        sfxSource.Play(true);
        return sfxSource;
    }

    /// <summary>
    /// Plays the clip at a world position on a fresh pooled 3D object. Only AudioLoopType.Loop
    /// makes it loop.
    /// </summary>
    public static void PlaySFX(AudioClip audioClip, Vector3 pos, AudioLoopType loop = AudioLoopType.NonLoop)
    {
        if (sfxVolume <= 0f || null == audioClip)
        {
            return;
        }

        MakeAndPlaySFX(null, audioClip, true, pos, loop == AudioLoopType.Loop);
    }

    public static AudioSource PlaySFX2D(string audioClipPath, AudioLoopType loop = AudioLoopType.NonLoop)
    {
        if (!string.IsNullOrEmpty(audioClipPath))
        {
            AudioClip clip = ResourceManager.Load<AudioClip>(audioClipPath, false);
            if (null != clip)
            {
                return PlaySFX2D(clip, loop);
            }
        }
        return null;
    }

    /// <summary>
    /// Looping 2D clips need a pooled object that can be stopped later. One-shots go through
    /// NGUITools.PlaySound, and the method returns whatever that call returns.
    /// </summary>
    public static AudioSource PlaySFX2D(AudioClip audioClip, AudioLoopType loop = AudioLoopType.NonLoop)
    {
        if (sfxVolume <= 0f)
        {
            return null;
        }

        if (null == audioClip)
        {
            return null;
        }

        if (loop == AudioLoopType.Loop)
        {
            return MakeAndPlaySFX(null, audioClip, false, Vector3.zero, true);
        }

        return NGUITools.PlaySound(audioClip, sfxVolume);
    }

    /// <summary>
    /// Plays the source's own clip at sfxVolume. Previous keeps the source's current loop flag; any
    /// other value sets it.
    /// </summary>
    public static void PlaySFX(AudioSource audioSource, AudioLoopType loop = AudioLoopType.NonLoop)
    {
        if (sfxVolume <= 0f || null == audioSource || null == audioSource.clip)
        {
            return;
        }

        audioSource.volume = sfxVolume;
        if (loop != AudioLoopType.Previous)
        {
            audioSource.loop = loop == AudioLoopType.Loop;
        }
        audioSource.Play();
    }

    public static void StopSFX(AudioSource audioSource)
    {
        if (audioSource != null && audioSource.isPlaying)
        {
            audioSource.Stop();
        }
    }

    /// <summary>
    /// A clip counts as the same when it is the same reference or has the same name. The same clip
    /// is left alone only while it is playing and not fading out; otherwise it restarts without
    /// StopBGM. A different clip starts a fade-out first, and the new play coroutine waits for it.
    /// </summary>
    public static void PlayBGM(AudioClip audioClip, bool loop = true)
    {
        if (isBgmVolumeMute || null == audioClip)
        {
            return;
        }

        AudioClip currentClip = instance.bgmPlayer.clip;
        if (currentClip == audioClip || (currentClip != null && currentClip.name == audioClip.name))
        {
            if (instance.bgmPlayer.isPlaying && !instance.isStopping)
            {
                return;
            }
        }
        else
        {
            StopBGM();
        }

        if (instance.playRoutine != null)
        {
            SWCoroutineManager.StopSWCoroutine(instance, instance.playRoutine);
        }

        instance.playRoutine = SWCoroutineManager.StartSWCoroutine(instance, PlayBGMAsync(audioClip, loop), null);
    }

    /// <summary>
    /// Waits for any fade-out, then restarts the player from the beginning of the clip.
    /// </summary>
    private static IEnumerator PlayBGMAsync(AudioClip audioClip, bool loop)
    {
        while (instance.isStopping)
        {
            yield return null;
        }

        if (audioClip == null)
        {
            yield break;
        }

        instance.bgmPlayer.spatialBlend = 0f;
        instance.bgmPlayer.loop = loop;
        instance.bgmPlayer.clip = audioClip;
        instance.bgmPlayer.Stop();
        instance.bgmPlayer.Play();

        Debug.LogWarning(Debug.Append("AudioManager audio clip:").Append(audioClip.name).Append(" Volume:").Append(bgmVolume).Append(" FadeTime:").Append(fadeTime), null, LogFilter.SYSTEM);

        float t = 0f;
        // The volume is set before the end check, so the last step lands exactly on bgmVolume,
        // because Lerp clamps t/fadeTime above 1. Example: 0.25 s in, with fadeTime 0.5, the
        // volume is half of bgmVolume.
        while (true)
        {
            instance.bgmPlayer.volume = Mathf.Lerp(0f, bgmVolume, t / fadeTime);
            if (t >= fadeTime)
            {
                break;
            }
            yield return null;
            t += TimerManager.deltaTime;
        }

        instance.playRoutine = null;
    }

    /// <summary>
    /// Cancels a pending fade-in so it cannot raise the volume during the fade-out. It also
    /// restarts any fade-out that is already running, from the current volume.
    /// </summary>
    public static void StopBGM()
    {
        if (instance.playRoutine != null)
        {
            SWCoroutineManager.StopSWCoroutine(instance, instance.playRoutine);
        }
        instance.playRoutine = null;

        if (instance.stopRoutine != null)
        {
            SWCoroutineManager.StopSWCoroutine(instance, instance.stopRoutine);
        }
        instance.stopRoutine = SWCoroutineManager.StartSWCoroutine(instance, StopBGMAsync(), null);
    }

    private static IEnumerator StopBGMAsync()
    {
        instance.isStopping = true;

        // The rate is scaled to the starting volume, so any level reaches 0 in about fadeTime.
        // Example: 0.8 fades at 1.6 per second. A start volume of 0 gives a rate of 0 and exits on
        // the first check.
        float v = instance.bgmPlayer.volume / fadeTime;
        while (true)
        {
            instance.bgmPlayer.volume -= TimerManager.deltaTime * v;
            if (instance.bgmPlayer.volume <= 0f)
            {
                break;
            }
            yield return null;
        }

        instance.bgmPlayer.Stop();
        instance.isStopping = false;
        instance.stopRoutine = null;
    }

    /// <summary>
    /// Ignored for a null curve or a non-positive time. Otherwise it replaces any curve that is
    /// already running.
    /// </summary>
    private static void PlayAudioListenerCurve(AnimationCurve newListenerVolumeCurve, float playTime)
    {
        if (newListenerVolumeCurve == null || playTime <= 0f)
        {
            return;
        }

        listenerVolumeCurve = newListenerVolumeCurve;

        if (instance.listenerVolumeRoutine != null)
        {
            SWCoroutineManager.StopSWCoroutine(instance, instance.listenerVolumeRoutine);
        }
        instance.listenerVolumeRoutine = SWCoroutineManager.StartSWCoroutine(instance, AcceptAudioListenerCurve(playTime), null);
    }

    /// <summary>
    /// Resets the listener to full volume for one frame, then samples the curve at elapsed/playTime
    /// in 0..1 using unscaled RealTime. Full volume is restored when the time ends.
    /// </summary>
    private static IEnumerator AcceptAudioListenerCurve(float playTime)
    {
        if (listenerVolumeCurve != null)
        {
            AudioListener.volume = baseListenerVoluem;
            yield return null;
        }

        float startTime = RealTime.time;
        while (true)
        {
            float elapsed = RealTime.time - startTime;
            if (elapsed >= playTime)
            {
                break;
            }
            AudioListener.volume = listenerVolumeCurve.Evaluate(elapsed / playTime);
            yield return null;
        }

        AudioListener.volume = baseListenerVoluem;
    }

    public static AudioListener GetAudioListener()
    {
        return instance.GetComponent<AudioListener>();
    }
}
