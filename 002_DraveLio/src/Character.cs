/*
 * Loads the lobby's leader character and optional unique character, and stages camera-frame
 * presets, fog, background and load effects around them. A Load call compares card ids with the
 * cached ones and starts LoadCoroutine, which fetches both prefabs concurrently, registers their
 * colliders, attaches shadows and fades them in through the global _GlobalCharAlpha shader value.
 * MoveToFrame and MoveToFrameImmediate wait on readyToMoveToFrame, so a frame change asked for
 * mid-load applies once loading ends. Coroutines run through MainSystem and are held in
 * SWCoroutine fields, so a new run in a slot cancels the old one. OnDisable tears everything down
 * and resets the cached ids.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;

using TordeVia;

//----------------------------------------------------------------------
// Class     : Character
// Summary   : 로비 캐릭터 관리 클래스
//----------------------------------------------------------------------

public class Character : MonoBehaviour
{

    #region Public 
    public Camera camera;
    public Transform cameraRoot;
    /// <summary>
    /// Card ids currently shown; -1 means nothing is loaded, so any id differs and triggers a load.
    /// </summary>
    [HideInInspector] public int leaderCardId = -1;
    [HideInInspector] public int uniqueCardId = -1;

    [Header("Move Camera")]
	public Ease MoveEaseType = Ease.Linear;
    public SimpleActor character_main { get; private set; }
    public SimpleActor character_unique { get; private set; }
    /// <summary>
    /// Out targets for GetLeaderAndUniqueCardIdForLobby, compared against the public cached ids
    /// before loading.
    /// </summary>
    private int _leaderCardId = -1;
    private int _uniqueCardId = -1;
    #endregion Public

    #region Serialize Field 
    [SerializeField] private Transform root;
    [SerializeField] private PresetContainer presetContainer;
    [SerializeField] [Header("LoadEffect")] 
    private GameObject LoadEffectTop;
    private GameObject iLoadEffectTop;

    [SerializeField] private GameObject LoadEffect;
    /// <summary>
    /// Pool of load-effect instances, one slot per entry in Colliders, grown on demand and reused
    /// across loads.
    /// </summary>
    private List<GameObject> iLoadEffects = new List<GameObject>();
    [SerializeField] private GameObject LoadEffectProjector;
    private GameObject iLoadEffectProjector;
    [SerializeField] private float LoadAlphaTime = 1f;

    private SWCoroutine routine_LoadProjectorEffectPlay;
    private SWCoroutine routine_LoadSetCharAlpha;
    private bool isCharHide;

	[SerializeField][Header("Sound")] private AudioClip LoadSe;
    [SerializeField] [Header("Light")]
    private GameObject ShadowGO;

	[Header("BG")]
	[SerializeField] private Texture BG_Dark;
    [SerializeField] private Texture BG_Light;

    [SerializeField] private GameObject BGEffect_Dark;
    private GameObject iBGEffect_Dark;

    [SerializeField] private GameObject BGEffect_Light;
    private GameObject iBGEffect_Light;

	#endregion Serialize Field

	#region Private & Protected

	/// <summary>
	/// Settings found on the loaded models; empty arrays let CharacterSettingsApply run before any
	/// model exists.
	/// </summary>
	private CharacterSettings[] characterSettings_leader = new CharacterSettings[] {};
	private CharacterSettings[] characterSettings_unique = new CharacterSettings[] {};

	/// <summary>
	/// False from the start of LoadCoroutine until both models are loaded; the MoveToFrame
	/// coroutines spin on it.
	/// </summary>
	public bool ReadyToMoveToFrame { get { return this.readyToMoveToFrame; } }
	private bool readyToMoveToFrame = false;

	[HideInInspector]public Preset preset = null;
    private Preset previousPreset = null;

    [HideInInspector]public List<Collider> Colliders = new List<Collider>();
    [HideInInspector]public List<Rect> CollidersRects = new List<Rect>();

    private SWCoroutine routine_load;
    private SWCoroutine routine_loadMain;
    private SWCoroutine routine_loadUnique;
    private SWCoroutine routine_setFog;
    private SWCoroutine routine_aniMain;
    private SWCoroutine routine_aniUnique;
    private SWCoroutine routine_MoveToFrame;
    private SWCoroutine routine_MoveToFrameImmediate;

    private int currentFaction;

    /// <summary>
    /// Screen width over height, e.g. 1920 by 1080 gives about 1.78.
    /// </summary>
    public float aspectRatio { get { return NGUITools.screenSize.x / NGUITools.screenSize.y; } }

    #endregion Private & Protected

    #region Coroutine WaitForSeconds

    /// <summary>
    /// One cached yield instruction, reused instead of allocating a new one on each unique load.
    /// </summary>
    WaitForFixedUpdate waitForEndOfFrame = new WaitForFixedUpdate();

	#endregion Coroutine WaitForSeconds

    public bool IsLoading
    {
        get
        {
            // routine_load is cleared on the last line of LoadCoroutine, so this stays true for
            // the whole load.
            return this.routine_load != null;
        }
    }

    #region 로딩시 UI Memory Leek방지

    /// <summary>
    /// Reusable result holders handed to ResourceManager.LoadAsync, which fills in asset; one per
    /// character slot.
    /// </summary>
    private ResourceManager.AsyncResource _async_main = new ResourceManager.AsyncResource();
    private ResourceManager.AsyncResource _async_unique = new ResourceManager.AsyncResource();

    private void OnDisable()
    {
        // Resetting the ids to -1 after unloading makes the next Load reload models even when the
        // same cards are asked for.
        this.UnLoadAllActor();
        leaderCardId = -1;
        uniqueCardId = -1;

        if (iBGEffect_Dark) Destroy(iBGEffect_Dark);
        if (iBGEffect_Light) Destroy(iBGEffect_Light);

        if (this.iLoadEffectTop != null)
            Destroy(this.iLoadEffectTop);

        for (int i = 0; i < iLoadEffects.Count; i++)
        {
            if (this.iLoadEffects[i] == null)
                continue;

            Destroy(this.iLoadEffects[i]);
        }

        this.iLoadEffects.Clear();

        if (this.iLoadEffectProjector != null)
            Destroy(this.iLoadEffectProjector);

        Colliders.Clear();
        CollidersRects.Clear();

        this.KillAllCoroutine();
    }

    #endregion

    #region Method


    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void Load(PresetEnum _key)
    {
        // Fills the private id fields from the user's lobby selection, then loads only if either
        // differs from what is shown.
        MainSystem.user.GetLeaderAndUniqueCardIdForLobby(out _leaderCardId, out _uniqueCardId);
        if (leaderCardId != _leaderCardId || uniqueCardId != _uniqueCardId)
            RunCoroutine(ref this.routine_load, LoadCoroutine(_key, _leaderCardId, _uniqueCardId));
    }

    public void Load(PresetEnum _key, int _leaderCardId, int _uniqueCardId = 0)
    {
        if (leaderCardId != _leaderCardId || uniqueCardId != _uniqueCardId)
            RunCoroutine(ref this.routine_load, LoadCoroutine(_key, _leaderCardId, _uniqueCardId));
    }

    // PickUp! 페이지에서 Bill_support 사용시, 이펙트는 재생하지 않는다.
    public void Load(PresetEnum _key, int _leaderCardId, int _uniqueCardId, bool _enableEffect)
    {
        // Forcing the cached leader id to -1 makes LoadCoroutine_main reload the leader even when
        // its id is unchanged; the load runs with bLoadEffect false, so the projector and collider
        // effects are not played.
        leaderCardId = -1;

        RunCoroutine(ref this.routine_load, LoadCoroutine(_key, _leaderCardId, _uniqueCardId, false));
    }

    private IEnumerator LoadCoroutine(PresetEnum _key, int _leaderCardId, int _uniqueCardId, bool bLoadEffect = true)
    {
        this.readyToMoveToFrame = false;

        this.preset = this.presetContainer.Find(_key);
        if (this.preset == null)
            yield break;

        // Characters start fully transparent; LoadSetCharAlpha later raises this global value back
        // to 1.
        Shader.SetGlobalFloat("_GlobalCharAlpha", 0f);

        CardProperty prop = GameBridge.GetCardProperty(_leaderCardId);
        // If the card has no property, currentFaction keeps the value from the previous load.
        if(prop != null)
            this.currentFaction = (int)(TORRALOR.NmValue<int, long>)prop.FACTION;

        this.SetBGByLeaderFACTION(this.currentFaction);

        // 캐릭터 불러오기
        RunCoroutine(ref this.routine_loadMain, LoadCoroutine_main(_leaderCardId, prop));
        // Both loads are started before either is yielded on, so the leader and unique prefabs
        // load side by side.
        RunCoroutine(ref this.routine_loadUnique, LoadCoroutine_unique(_uniqueCardId));

        yield return this.routine_loadMain;
        yield return this.routine_loadUnique;

        readyToMoveToFrame = true;

        // Colliders are gathered only after both models exist, since they come from the loaded
        // actors' children.
        this.RegisterColliders();

        this.SetShadowGO(Colliders);

        // A hidden object is activated here and, for the lobby key, the lobby preset is applied to
        // animations and frame.
        if (!this.gameObject.activeSelf)
        {
            gameObject.SetActive(true);

            if (_key == PresetEnum.LOBBY)
                this.SetToPreset(PresetEnum.LOBBY);
        }

        if (bLoadEffect)
            RunCoroutine(ref this.routine_LoadProjectorEffectPlay, this.LoadProjectorEffectPlay());

        RunCoroutine(ref this.routine_LoadSetCharAlpha, this.LoadSetCharAlpha());

        if (bLoadEffect)
            this.LoadEffectPlay();

        // Clearing the handle is what makes IsLoading return false.
        this.routine_load = null;
    }

    private IEnumerator LoadCoroutine_main( int _leaderCardId, CardProperty property )
    {
        // Same id as shown: the current model is kept, and LoadCoroutine still continues with the
        // rest of its steps.
        if (this.leaderCardId == _leaderCardId)
            yield break;

        // The id is cached before loading, so a null property still counts as loaded and leaves no
        // leader model.
        this.leaderCardId = _leaderCardId;
        this.UnLoadActor_main();

        this.root.localRotation = Quaternion.identity;

        if (property == null)
            yield break;

        string prefabName = GameBridge.GetEntity( _leaderCardId ).PREFAB_NAME;

        // The prefab path is built from the entity's PREFAB_NAME, e.g. a name of abc gives
        // monsters_lobby/abc.prefab.
        yield return RunCoroutine(ResourceManager.LoadAsync<GameObject>(string.Format("monsters_lobby/{0}.prefab", prefabName), this._async_main));
        if (this._async_main.asset == null)
            Debug.LogError(string.Format("Leader Character Load Fail. cardId : {0}, prefabName : {1}", _leaderCardId, prefabName));
            
        GameObject temp = ResourceManager.Instantiate(this._async_main.asset as GameObject);

        if (temp == null)
            yield break;

        this.character_main = temp.GetComponent<SimpleActor>();
        this.character_main.Init( this.preset.Anim );

        // Renderers stay off while the model is reparented, positioned and given its settings, and
        // are turned back on afterwards.
        this.SetRenderer( this.character_main.gameObject, false );
        this.character_main.transform.parent = this.root;
        // The model is turned 180 degrees about Y relative to root and placed at root's origin.
        this.character_main.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        this.character_main.transform.localPosition = Vector3.zero;

        this.characterSettings_leader = this.character_main.GetComponentsInChildren<CharacterSettings>();
        this.CharacterSettingsApply(this.characterSettings_leader, 0f);

        this.SetRenderer( this.character_main.gameObject, true );

        // In the big-head event, the head bone found by deep search is scaled uniformly by the
        // config factor, e.g. 1.5 on all three axes.
        if (MainSystem.config.eventBigHead)
        {
            Transform traHead = temp.transform.FindDeepChild("Bip001 Head");

            if (null != traHead)
            {
                float scaleRate = MainSystem.config.eventBigHeadFactor;
                traHead.SetLocalScale( scaleRate, scaleRate, scaleRate );
            }
        }
    }

    private IEnumerator LoadCoroutine_unique( int _uniqueCardId)
    {
        if (this.uniqueCardId == _uniqueCardId)
            yield break;

        this.uniqueCardId = _uniqueCardId;
        this.UnLoadActor_unique();

        // The leader's settings are re-applied instantly whenever the unique slot changes, even if
        // no new unique model gets loaded.
        if (this.characterSettings_leader != null)
            this.CharacterSettingsApply(this.characterSettings_leader, 0f);

        // Ids of zero or less mean there is no unique character; the default parameter of Load is
        // 0.
        if (_uniqueCardId <= 0)
            yield break;

        string prefabName = GameBridge.GetEntity( _uniqueCardId ).PREFAB_NAME;

        // Prefabs whose name contains support_ are not shown as a unique character.
        if( prefabName.Contains("support_", true) )
            yield break;

        // Waits one step on the cached instruction before starting the unique prefab load.
        yield return waitForEndOfFrame;

        yield return RunCoroutine(ResourceManager.LoadAsync<GameObject>(string.Format("monsters_lobby/{0}.prefab", prefabName), this._async_unique ));
        if (this._async_unique.asset == null)
            Debug.LogError(string.Format("Unique Character Load Fail. cardId : {0}, prefabName : {1}", _uniqueCardId, prefabName));

        GameObject temp = ResourceManager.Instantiate(this._async_unique.asset as GameObject);

        if (temp == null)
            yield break;

        this.character_unique = temp.GetComponent<SimpleActor>();
        this.character_unique.Init( this.preset.Anim );

        this.SetRenderer( this.character_unique.gameObject, false );
        this.character_unique.transform.parent = this.root;
        this.character_unique.transform.localRotation = Quaternion.Euler(0f, 180f, 0f);
        this.character_unique.transform.localPosition = Vector3.zero;

        this.characterSettings_unique = this.character_unique.GetComponentsInChildren<CharacterSettings>();
        this.CharacterSettingsApply(this.characterSettings_unique, 0f);

        this.SetRenderer( this.character_unique.gameObject, true );

        if (MainSystem.config.eventBigHead)
        {
            Transform traHead = temp.transform.FindDeepChild("Bip001 Head");
            if (null != traHead)
            {
                float scaleRate = MainSystem.config.eventBigHeadFactor;
                traHead.SetLocalScale( scaleRate, scaleRate, scaleRate );
            }
        }
    }

    private void CharacterSettingsApply(CharacterSettings[] charSettings, float duration)
    {
        // Null or empty arrays are a no-op, and null entries are skipped, so this can run before
        // any model is loaded.
        if (charSettings == null || charSettings.Length == 0)
            return;

        for (int i = 0; i < charSettings.Length; i++)
        {
            if (charSettings[i] == null)
                continue;

            charSettings[i].Apply(duration);
        }
    }

    private IEnumerator LoadProjectorEffectPlay()
    {
        // The projector effect is created once and reused on later loads.
        if(this.iLoadEffectProjector == null)
            this.iLoadEffectProjector = Instantiate(this.LoadEffectProjector);

        TweenPosition proLoad = this.iLoadEffectProjector.GetComponent<TweenPosition>();
        if(proLoad != null)
        {
            // Toggling enabled and resetting the tween restarts it from the beginning even if it
            // is mid-play.
            proLoad.enabled = false;
            proLoad.enabled = true;
            proLoad.ResetToBeginning();
            proLoad.PlayForward();
            this.iLoadEffectProjector.SetActive(true);

            AudioManager.PlaySFX2D(this.LoadSe);
            
            // Keeps the projector visible for the tween's full run, delay included, e.g. 0.5 s
            // delay plus 1 s duration hides it after 1.5 s.
            yield return SWCoroutineManager.WaitForSeconds(proLoad.duration + proLoad.delay);
            
            if(this.iLoadEffectProjector != null)
                this.iLoadEffectProjector.SetActive(false);
        }
    }

    private void LoadEffectPlay()
    {
        if(this.iLoadEffectTop == null)
            this.iLoadEffectTop = Instantiate(this.LoadEffectTop);

        GraphicsUtil.EffectUtil.StopRecursive(this.iLoadEffectTop);
        GraphicsUtil.EffectUtil.PlayRecursive(this.iLoadEffectTop);

        // Each collider gets the pool slot with the same index, moved to the collider's position.
        for (int i = 0; i < Colliders.Count; i++)
        {
            if (this.Colliders[i] == null) continue;

            if (this.iLoadEffects.Count <= i)
                this.iLoadEffects.Add(Instantiate(this.LoadEffect));

            this.iLoadEffects[i].transform.position = this.Colliders[i].transform.position;

            // The preset's LoadEffectPos is written to a grandchild, so the effect prefab needs at
            // least two nested children.
            if (preset != null)
                this.iLoadEffects[i].transform.GetChild(0).GetChild(0).transform.localPosition = preset.LoadEffectPos;

            // Stopping before playing restarts the particles from the start on a reused instance.
            GraphicsUtil.EffectUtil.StopRecursive(this.iLoadEffects[i]);
			GraphicsUtil.EffectUtil.PlayRecursive(this.iLoadEffects[i]);
        }
    }

    private IEnumerator LoadSetCharAlpha() 
    {
        float _t0 = 0f;

        while(true)
        {
            // The alpha is clamped to 1 and written once more on the final pass, so it always ends
            // exactly at full opacity.
            Shader.SetGlobalFloat("_GlobalCharAlpha", Mathf.Min(1f, _t0));
            if(_t0 >= 1f)
                break;

            yield return null;

            // Progress per frame is deltaTime over LoadAlphaTime, e.g. with LoadAlphaTime 1 at 60
            // frames per second the fade takes about 60 frames.
            _t0 += TimerManager.deltaTime / this.LoadAlphaTime;
        }
    }

    public void ShowTouchAni(SimpleActor _actor)
    {
        // A touch is ignored while idle01 is still playing, and actors other than the two loaded
        // ones are ignored too.
        if (Actor.IsPlayingAnimation(_actor, "idle01") == false)
        {
            if (_actor == this.character_main)
                RunCoroutine(ref this.routine_aniMain, ShowTouchAniAsync(_actor));
            else if (_actor == this.character_unique)
                RunCoroutine(ref this.routine_aniUnique, ShowTouchAniAsync(_actor));
        }
    }

    /// <summary>
    /// Plays idle01, polls each frame until it ends, then returns to wait; a destroyed actor ends
    /// the loop without that return.
    /// </summary>
    private IEnumerator ShowTouchAniAsync(SimpleActor _actor)
    {
        this.SetCharAnim(_actor, "idle01");

        while(true)
        {
            if (_actor == null || _actor.gameObject == null)
                yield break;

            if (Actor.IsPlayingAnimation(_actor, "idle01") == false)
                break;

            yield return null;
        }

        this.SetCharAnim(_actor, "wait");

    }

    public void MoveToFrame(PresetEnum _key)
    {
        // RunCoroutine also kills the previous run, so only the latest requested frame is applied.
        KillCoroutine(ref this.routine_MoveToFrame);
        RunCoroutine(ref this.routine_MoveToFrame, MoveToFrameCo(_key));
    }

    private IEnumerator MoveToFrameCo(PresetEnum _key)
    {
        while(!this.readyToMoveToFrame)
            yield return null;

        if(this.root != null)
            this.root.localRotation = Quaternion.identity;

        // The outgoing preset is kept to decide whether animations restart and how fast the
        // transition is.
        this.previousPreset = this.preset;
        this.preset = this.presetContainer.Find(_key);

        if(this.root != null)
            this.root.gameObject.SetActive(this.preset.ShowCharacter);

        // Coming from a preset that hid the characters, their animations are restarted with the
        // new preset's Anim.
        if (this.previousPreset.ShowCharacter == false)
        {
            this.SetCharAnim(this.character_main, this.preset.Anim);
            this.SetCharAnim(this.character_unique, this.preset.Anim);
        }

        // The character camera renders only for presets that show the characters.
        this.camera.enabled = this.preset.ShowCharacter;

        // The FADEOUT key leaves the background and its effects as they are.
        if (_key != PresetEnum.FADEOUT)
            this.SetBGByLeaderFACTION(this.currentFaction);

        if (this.preset.ShowCharacter)
        {
            float duration = MainSystem.config.TweenTime;

            // The transition time is scaled by the outgoing preset, e.g. TweenTime 0.6 with
            // NextSpeed 2 gives 0.3 s.
            if (this.previousPreset != null)
                duration /= this.previousPreset.NextSpeed;

            this.CharacterSettingsApply(this.characterSettings_leader, duration);
            this.CharacterSettingsApply(this.characterSettings_unique, duration);

            RunCoroutine(ref this.routine_setFog, ResetFog(this.preset, duration));
        }
    }

    public void MoveToFrameImmediate(PresetEnum _key)
    {
        KillCoroutine(ref this.routine_MoveToFrameImmediate);
        RunCoroutine(ref this.routine_MoveToFrameImmediate, MoveToFrameImmediateCo(_key));
    }

    /// <summary>
    /// Same steps as MoveToFrameCo, but with a zero duration, so settings and fog snap straight to
    /// the new preset.
    /// </summary>
    private IEnumerator MoveToFrameImmediateCo(PresetEnum _key)
    {
        while(!this.readyToMoveToFrame)
            yield return null;

        this.root.localRotation = Quaternion.identity;

        this.previousPreset = this.preset;
        this.preset = this.presetContainer.Find(_key);
        this.root.gameObject.SetActive(this.preset.ShowCharacter);

        if (this.previousPreset.ShowCharacter == false)
        {
            this.SetCharAnim(this.character_main, this.preset.Anim);
            this.SetCharAnim(this.character_unique, this.preset.Anim);
        }

        this.camera.enabled = this.preset.ShowCharacter;

        if (_key != PresetEnum.FADEOUT)
            this.SetBGByLeaderFACTION(this.currentFaction);

        if (this.preset.ShowCharacter)
        {
            float duration = 0f;

            this.CharacterSettingsApply(this.characterSettings_leader, duration);
            this.CharacterSettingsApply(this.characterSettings_unique, duration);

            RunCoroutine(ref this.routine_setFog, ResetFog(this.preset, duration));
        }

    }


    public void SetCharAnim(SimpleActor actor, string animName)
    {
        if (actor == null)
			return;

        actor.PlayAction(animName);
	}

    public void SetRenderer( GameObject go, bool _enabled )
    {
        if ( go == null )
            return;

        // Covers every child renderer of the model, so the whole character is shown or hidden as
        // one.
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();
        
        if (renderers != null)
        {
            for(int r = 0;r < renderers.Length;++r)
            {
                renderers[r].enabled = _enabled;
            }
        }
    }

    public void SetCharHide(bool hide)
    {
        if (null != camera)
            this.camera.enabled = hide;

        isCharHide = !hide;
    }

    private IEnumerator ResetFog( Preset _preset, float duration )
    {
        // Durations at or below 0.01 s set the fog directly instead of interpolating.
        if( duration > 0.01f )
        {
            Vector2 fogStartEnd;

            // The starting fog distances are captured once, so the blend runs from where the fog
            // was when the transition began.
            fogStartEnd.x = RenderSettings.fogStartDistance;
            fogStartEnd.y = RenderSettings.fogEndDistance;

            float _t0 = 0f;

            while(true)
            {
                // The preset's curve shapes the blend; with duration 0.5 and 0.1 s frames, t steps
                // 0, 0.2 and so on up to 1.0, and that last step is evaluated before the loop
                // ends.
                float getValue = _preset.Curve.Evaluate(_t0);

                RenderSettings.fogStartDistance = Mathf.Lerp(fogStartEnd.x, _preset.FogStartEnd.x, getValue);
                RenderSettings.fogEndDistance = Mathf.Lerp(fogStartEnd.y, _preset.FogStartEnd.y, getValue);

                if(_t0 >= 1f)
                    break;

                yield return null;

                _t0 += TimerManager.deltaTime / duration;
            }
        }
        else
        {
            RenderSettings.fogStartDistance = _preset.FogStartEnd.x;
            RenderSettings.fogEndDistance = _preset.FogStartEnd.y;
        }
    }

	private void SetToPreset(PresetEnum ePreset)
	{
        // Sets the preset and its animation immediately, then MoveToFrame reassigns the same
        // preset, so previousPreset ends up equal to it.
        this.preset = this.presetContainer.Find(ePreset);

        if(this.preset != null)
        {
            this.SetCharAnim(this.character_main, this.preset.Anim);
            this.SetCharAnim(this.character_unique, this.preset.Anim);
            this.MoveToFrame( this.preset.Key );
        }
	}

	public Rect RectByCollider(Collider col)
	{
		Rect rect = new Rect();

		if(col == null) return rect;

		// Projects the two bound corners to viewport space (0 to 1 across the screen). E.g. min
		// (0.4, 0.2) and max (0.6, 0.8) give width 0.2, height 0.6 and center (0.5, 0.5).
		Vector3 min = this.camera.WorldToViewportPoint(col.bounds.min);
		Vector3 max = this.camera.WorldToViewportPoint(col.bounds.max);
		rect.width = max.x - min.x;
		rect.height = max.y - min.y;
		// Setting center after width and height moves the rect without changing its size.
		rect.center = new Vector2(min.x + rect.width * 0.5f, min.y + rect.height * 0.5f);
		return rect;
	}

	public Rect RectByRenderBounds(Transform actor)
	{
		Bounds bounds = new Bounds();

		Renderer[] renderers = actor.gameObject.GetComponentsInChildren<Renderer>();
		for(int i = 0; i < renderers.Length; i++)
		{
			// The first renderer seeds the bounds so that the default bounds at the world origin
			// are not merged in.
			if(0 == i)
				bounds = renderers[i].bounds;
			else
				bounds.Encapsulate(renderers[i].bounds);
		}

		Vector3 min = this.camera.WorldToViewportPoint(bounds.min);
		Vector3 max = this.camera.WorldToViewportPoint(bounds.max);
		Rect rect = new Rect();
		rect.width = max.x - min.x;
		rect.height = max.y - min.y;
		rect.center = new Vector2(min.x + rect.width * 0.5f, min.y + rect.height * 0.5f);
		return rect;
	}

	private void RegisterColliders()
	{
		// Both lists are rebuilt together so that each rect stays at the same index as its
		// collider.
		this.Colliders.Clear();
        this.CollidersRects.Clear();

        RegisterActorCollider(this.character_main);
        RegisterActorCollider(this.character_unique);

	}

    private void RegisterActorCollider(SimpleActor actor)
    {
        if (actor == null)
            return;

        // Passing true includes inactive capsule colliders, and leader colliders come before
        // unique ones.
        CapsuleCollider[] colliders = actor.gameObject.GetComponentsInChildren<CapsuleCollider>(true);
        for (int i = 0; i < colliders.Length; i++)
        {
            this.Colliders.Add(colliders[i]);
            // The rect is computed once here from the current camera and is not refreshed when the
            // camera or frame changes.
            this.CollidersRects.Add(this.RectByCollider(colliders[i]));
        }
    }

    private void UnLoadActor_main()
    {
        if( this.character_main != null )
        {
            // The model is deactivated first because Destroy only removes the object at the end of
            // the frame.
            NGUITools.SetActiveSelf(this.character_main.gameObject, false);

            Destroy(this.character_main.gameObject);
            this.character_main = null;
        }
    }

    private void UnLoadActor_unique()
    {
        if( this.character_unique != null )
        {
            Destroy(this.character_unique.gameObject);
            this.character_unique = null;
        }
    }

    private void UnLoadAllActor()
    {
        this.UnLoadActor_main();
        this.UnLoadActor_unique();
    }


    private void KillCoroutine(ref SWCoroutine _coroutine)
    {
        // Null-safe; the handle is always cleared so the slot reads as idle afterwards.
        if(_coroutine != null)
            MainSystem.KillSystemCoroutine(_coroutine);

        _coroutine = null;
    }

    private void RunCoroutine(ref SWCoroutine _coroutine, IEnumerator _enumerator)
    {
        KillCoroutine(ref _coroutine);
        // Killing first keeps at most one running coroutine per tracked slot.
        _coroutine = MainSystem.RunSystemCoroutine(_enumerator);
    }

    /// <summary>
    /// Untracked run used for the resource loads; nothing here keeps its handle, so
    /// KillAllCoroutine does not stop it.
    /// </summary>
    private SWCoroutine RunCoroutine(IEnumerator _enumerator)
    {
        return MainSystem.RunSystemCoroutine(_enumerator);
    }

    private void KillAllCoroutine()
    {
        this.KillCoroutine(ref this.routine_load);
        this.KillCoroutine(ref this.routine_loadMain);
        this.KillCoroutine(ref this.routine_loadUnique);
        this.KillCoroutine(ref this.routine_setFog);
        this.KillCoroutine(ref this.routine_aniMain);
        this.KillCoroutine(ref this.routine_aniUnique);
        this.KillCoroutine(ref this.routine_LoadProjectorEffectPlay);
        this.KillCoroutine(ref this.routine_LoadSetCharAlpha);
    }

    /// <summary>
    ///  캐릭터 floor 발 밑에 그림자 이미지 붙임
    /// </summary>
    private void SetShadowGO(List<Collider> colliders)
    {
        for (int i = 0; i < colliders.Count; i++)
        {
            // Unity names a prefab instance with a (Clone) suffix, so when ShadowGO's prefab is
            // named Shadow this lookup finds an earlier shadow and repeated loads do not stack
            // them.
            var traShadow = colliders[i].transform.Find("Shadow(Clone)");

            if (null == traShadow)
            {
                GameObject shadowGO = Instantiate(ShadowGO);

                shadowGO.transform.parent = colliders[i].transform;
                shadowGO.transform.localPosition = Vector3.zero;

                // 타입검사
                CapsuleCollider cap =  colliders[i] as CapsuleCollider;
                if (cap == null) continue;

                // The shadow scale grows with the capsule radius, e.g. radius 0.3 multiplies it by
                // 1.5.
                shadowGO.transform.localScale = shadowGO.transform.localScale * cap.radius * 5f;
            }
        }
    }

	private void SetBGByLeaderFACTION(int currentFaction)
    {
        // Faction 0 or no leader model leaves the background untouched; only values 1 and 2 change
        // the texture or effects.
        if (this.character_main == null || currentFaction == 0)
            return;

        var texDefaultBG = MainSystem.ui.main.background.mainTexture;
        // FACTION 별 배경 리소스 변경
        if (currentFaction == 1 && texDefaultBG != BG_Dark)
            MainSystem.ui.main.background.mainTexture = BG_Dark;

        else if (currentFaction == 2 && texDefaultBG != BG_Light)
            MainSystem.ui.main.background.mainTexture = BG_Light;

        // The background effects are changed only while the preset shows the characters.
        if (preset.ShowCharacter == false)
            return;

        if (currentFaction == 1)
        {
            // Each faction's effect is created lazily once; the branch shows its own effect and
            // hides the other one if it exists.
            if (this.iBGEffect_Dark == null)
                this.iBGEffect_Dark = Instantiate(this.BGEffect_Dark);

            this.iBGEffect_Dark.SetActive(preset.ShowCharacter && currentFaction == 1);

            if (iBGEffect_Light) this.iBGEffect_Light.SetActive(preset.ShowCharacter && currentFaction == 2);
        }
        if (currentFaction == 2)
        {
            if (this.iBGEffect_Light == null)
                this.iBGEffect_Light = Instantiate(this.BGEffect_Light);

            this.iBGEffect_Light.SetActive(preset.ShowCharacter && currentFaction == 2);

            if (iBGEffect_Dark) this.iBGEffect_Dark.SetActive(preset.ShowCharacter && currentFaction == 1);
        }
    }

    public void ResetRenderSetting()
    {
        // Asks each loaded model to restore its own render settings; slots with no model are
        // skipped.
        if(this.character_main)
        {
            this.character_main.InitRenderSetting();
        }

        if(this.character_unique)
        {
            this.character_unique.InitRenderSetting();
        }
    }

    #endregion Method
}
