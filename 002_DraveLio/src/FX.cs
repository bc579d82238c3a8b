/*
 * Controls a pooled visual effect built from child particle systems, mesh renderers and an
 * optional lightning bolt. Init runs once per instance: it caches those children and, when
 * graphics quality is not 0, cuts particle counts and disables high-detail child groups. Enabling
 * plays the effect and disabling stops it; with a positive lifeTime, Play starts a timer that
 * stops the effect and returns it to GameObjectPool once Alive reports nothing left. LateUpdate
 * keeps the effect on followNode and, for UI effects, draws it just above the parent UIPanel's
 * render queue.
 */
using TordeVia;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DigitalRuby.LightningBolt;

public class FX : MonoBehaviour
{
    public ParticleSystem[]     mShuriken       { get; private set; }
    public MeshRenderer[]       mRenderer       { get; private set; }
    public LightningBoltScript  mLightningBolt  { get; protected set; }
    public GameObject[]         DerivativeEffectList;

    public EffectData           data
    {
        get
        {
            return mEffectData;
        }
        set
        {
            if (mEffectData != value)
            {
                // name hides Object.name, so base.name is the fallback when data is cleared;
                // otherwise the name follows the assigned data's name.
                name = value == null ? base.name : value.name;
                mEffectData = value;
            }
        }
    }
    private EffectData          mEffectData;

    public Transform            followNode              { get; set; }

    public Quaternion           offsetRotation          { get; set; }
    public Vector3              offsetPosition          { get; set; }
    public Vector3              offsetScale             { get; set; }

    /// <summary>
    /// The transform is looked up once and cached for later accesses.
    /// </summary>
    public new Transform        transform               { get { if (mTrans == null) { mTrans = base.transform; } return mTrans; } }
    public new string           name                    { get; set; }

    public float                lifeTime;
    public float                destroyDelay;
    public bool                 isSupportFactionRotation;

	public bool                 playOnEnable            = true;

    /// <summary>
    /// Seconds set by the lifetime timer; while positive, Alive reports the effect as alive even
    /// with nothing visible.
    /// </summary>
    private float               lifeTimeRemine          = 0.0f;

    private Transform           mTrans;
    private bool                wasInitialize           = false;

    #region UI Effect
    /// <summary> 이 이펙트가 UI 일때만 설정 </summary>
    [Tooltip("상위 UIPanel 의 RenderQueue 를 따라 이펙트를 렌더링 한다.")]
    [Header("- UI Effect")]
    public bool isFollowParentRenderQueue = false;
    /// <summary>
    /// Last panel and render queue applied, so renderer materials are rewritten only when either of
    /// them changes.
    /// </summary>
    private int _cachedRenderQueue = -1;
    private UIPanel _cachedPanel = null;
    #endregion

    /// <summary>
    /// Picks the variant object for a mass type: Normal returns this effect, and other values index
    /// DerivativeEffectList at Mass - 2, with values below 2 clamped to 0. Mass 3 selects entry 1;
    /// a missing, empty or too-short list also returns this effect.
    /// </summary>
    public GameObject           GetDerivativeEffect(int Mass)
    {
        if (Mass == (int)SkillEffect.MASS_TYPE.Normal)
            return gameObject;

        int index = Mass - 2;
        if(index <= 0)
        {
            index = 0;
        }

        if (DerivativeEffectList == null)
            return gameObject;

        if (DerivativeEffectList.Length == 0)
            return gameObject;

        if (DerivativeEffectList.Length <= index)
            return gameObject;

        return DerivativeEffectList[index];
    }


    /// <summary>
    /// Start 시점 또는 외부에서 호출하여 초기화
    /// 한 번만 초기화 됨
    /// </summary>
    public void Init()
    {
        // The guard makes the quality cuts below apply once, so a pooled instance reused many
        // times does not keep dividing its particle limits.
        if (wasInitialize) { return; }

        mShuriken  = GetComponentsInChildren<ParticleSystem>();
        mRenderer  = GetComponentsInChildren<MeshRenderer>();
        mLightningBolt = GetComponentInChildren<LightningBoltScript>();

        int quality  = MainSystem.GetQuality();

        // Quality 0 keeps the authored effect; quality 1 halves each particle system's
        // maxParticles, and any other value divides it by 3, never below 1. A limit of 100 becomes
        // 50 or 33, and a limit of 2 at the lowest setting becomes 1.
        if ( mShuriken != null && quality != 0 )
		{
			for ( int i = 0; i < mShuriken.Length; ++i )
			{
				// LOD 그룹에 해당 하는 이펙트라면 처리하지 않음
				if ( mShuriken[i].CompareTag ( "NonEffectLOD" ) )
					continue;

				// MainModule is a handle onto the particle system, so setting maxParticles on this
				// copy changes the system itself.
				var main = mShuriken [ i ].main;
				// LOD 처리
				// 그래픽 설정에 따라서 저품질일 경우 이펙트 렌더링 파티클 수를 조절해줍니다. 
                // 	    - 중간 레벨 : 50% 만 랜더링
                //      - 저급   레벨 : 33% 만 랜더링
                if ( quality != 0)
				{
					if ( quality == 1)
					{
						main.maxParticles = Mathf.Max(1, mShuriken[i].main.maxParticles / 2 );
					}
					else
					{
						main.maxParticles = Mathf.Max(1, mShuriken[i].main.maxParticles / 3 );
					}
				}
				
			}
		}

        // 그래픽 설정에 따라서 저품질일 경우 이펙트 하위 오브젝트를 비활성화 합니다. 
		//			- 중간 : FxHigh 비활성
		//			- 낮음 : FxHigh, FxMiddle 비활성
		if( quality != 0 )
		{
			// Quality 1 disables only the FxHigh child; any other non-zero quality also disables
			// FxMiddle. Either child may be absent.
			if(quality == 1)
			{
				Transform Fx_High =  transform.GetFollowTransform("FxHigh");
				if (Fx_High != null )
				{
					Fx_High.gameObject.SetActive(false);
				}
			}
			else
			{
				Transform Fx_High =  transform.GetFollowTransform("FxHigh");
				if (Fx_High != null )
				{
					Fx_High.gameObject.SetActive(false);
				}

				Transform Fx_Mid =  transform.GetFollowTransform("FxMiddle");
				if (Fx_Mid != null )
				{
					Fx_Mid.gameObject.SetActive(false);
				}
			}
		}

		// 투사체가 날아가는 이펙트인데 만약 2개 이상의 공격에 수를 맞출 수 없기 때문에
		// 1개를 가정하고 이펙트에 생명 시간을 넣어 준다.
		if ( destroyDelay > 0 )
        {
			GameObjectPool.SetDestroyDelayTime ( this.gameObject, destroyDelay );
        }

		

        wasInitialize = true;
    }

    // Initialize
    private void Start()
    {
        Init();
    }

    private void LateUpdate()
    {
        if (followNode != null)
        {
            // With worldRotation, the offset is turned by offsetRotation before it is added to the
            // node position; the scale is always replaced by offsetScale.
            if (data.worldRotation)
            {
                transform.position = offsetRotation * offsetPosition + followNode.position;
            }
            else
            {
                transform.position = offsetPosition + followNode.position;
            }
            transform.localScale = offsetScale;
        }

        if(isFollowParentRenderQueue == false) { return; }

        // UI 이펙트일 때
        UIPanel panel = gameObject.GetComponentInParent<UIPanel>();
        // The parent panel is looked up each frame, so the effect follows a new panel after
        // reparenting.
        if (null != panel)
        {
            if(_cachedPanel != panel || _cachedRenderQueue != panel.startingRenderQueue)
            {
                _cachedPanel = panel;
                _cachedRenderQueue = panel.startingRenderQueue;
                Renderer[] renderers = GetComponentsInChildren<Renderer>();
                // The queue is set one above the panel's starting queue, so the effect renders
                // after geometry at that queue; a panel starting at 3000 gives 3001.
                int renderQueue = _cachedRenderQueue + 1;
                foreach (Renderer renderer in renderers)
                {
                    renderer.material.renderQueue = renderQueue;
                }
            }
        }
    }

    private void OnEnable()
    {
        // Resetting the cache makes LateUpdate reapply the render queue after every re-enable.
        _cachedPanel = null;
        _cachedRenderQueue = -1;

        if(isSupportFactionRotation)
        {
            // Faction-aware effects are turned about Y by the map's faction angle each time they
            // are enabled.
            transform.localRotation = Quaternion.Euler ( 0f, Map.factionAngle, 0f );
        }

        if (playOnEnable)
        {
            Play();
        }
    }

    private void OnDisable()
    {
        // Clearing the timer lets Alive fall to false once the effect is stopped.
        lifeTimeRemine = 0.0f;
        Stop();
    }

    /// <summary>
    /// 파티클,랜더러 모두 죽었는지 확인
    /// .Update()나 .LateUpdate()또는 .OnWillRenderObject()에서 위치/회전을 설정한 후에 호출할 것을 권장합니다
    /// </summary>
    /// <returns></returns>
    public bool Alive()
    {
        // Reports alive while any particle system or its children still has particles, any mesh
        // renderer is enabled, the lightning bolt is active and enabled, or the lifetime timer
        // runs. Play enables every renderer, so an effect with mesh renderers stays alive until
        // Stop or StopEmitAndDestroy disables them.
        if (mShuriken != null)
        {
            for (int i = 0; i < mShuriken.Length; i++)
            {
                if (mShuriken[i] != null && mShuriken[i].IsAlive(true))
                {
                    return true;
                }
            }
        }

        if (mRenderer != null)
        {
            for (int i = 0; i < mRenderer.Length; i++)
            {
                if (mRenderer[i].enabled == true)
                {
                    return true;
                }
            }
        }

        if (mLightningBolt != null && mLightningBolt.isActiveAndEnabled)
        {
            return true;
        }
        if (lifeTimeRemine > 0.0f)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// FX 실행
    /// </summary>
    public void Play()
    {

        if (mShuriken != null)
        {
            for (int i = 0; i < mShuriken.Length; i++)
            {
                // Play(true) also plays child systems; renderers and the bolt are switched back on
                // in case Stop hid them.
                mShuriken[i].Play(true);
            }
        }
        if (mRenderer != null)
        {
            for (int i = 0; i < mRenderer.Length; i++)
            {
                mRenderer[i].enabled = true;
            }
        }

        if (mLightningBolt != null)
        {
            mLightningBolt.gameObject.SetActive(true);
        }

        if (lifeTime > 0.0f)
        {
            // Each Play with a positive lifeTime starts its own timer coroutine.
            SWCoroutineManager.StartSWCoroutine(this, DestroyFXObject(this, lifeTime));
        }
    }

    /// <summary>
    /// Stops emission only; particles already spawned finish their lifetime.
    /// </summary>
    private void StopParticleEmit()
    {
        if (mShuriken != null)
        {
            for (int i = 0; i < mShuriken.Length; i++)
            {
                mShuriken[i].Stop();
            }
        }
    }

    /// <summary>
    /// FX 중단
    /// </summary>
    public void Stop()
    {
        if (mLightningBolt != null)
        {
            mLightningBolt.gameObject.SetActive(false);
        }
        if (mRenderer != null)
        {
            for (int i = 0; i < mRenderer.Length; i++)
            {
                mRenderer[i].enabled = false;
            }
        }

        if (mShuriken != null)
        {
            for (int i = 0; i < mShuriken.Length; i++)
            {
                // Clear removes live particles at once, so unlike StopParticleEmit, nothing
                // lingers after Stop.
                mShuriken[i].Clear(true);
                mShuriken[i].Stop(true);
            }
        }
    }

    /// <summary>
    /// Anitmation Event 처리를 위한 함수
    /// </summary>
    void OnPlayFX()
    {
        Play();
    }

    /// <summary>
    /// Anitmation Event 처리를 위한 함수
    /// </summary>
    void OnStopFX()
    {
        Stop();
    }

    /// <summary>
    /// Animation event that hides only the lightning bolt and leaves particles and renderers
    /// running.
    /// </summary>
    void OnStopBolt()
    {
        if (mLightningBolt != null)
        {
            mLightningBolt.gameObject.SetActive(false);
        }
    }


    /// <summary>
    /// 진행 중 상태에 관계없이 삭제 처리
    /// 파티클 잔상이 있을 수 있으니 보내는 즉시 Stop 시켜줌
    /// </summary>
    /// <param name="fx"></param>
    /// <param name="time"></param>
    /// <returns></returns>
    private static IEnumerator DestroyFXObject(FX fx, float time)
    {
        if (fx == null) { yield break; }

        // The timer value keeps Alive true during the wait, even if the particles have already
        // finished.
        fx.lifeTimeRemine = time;
        yield return SWCoroutineManager.WaitSWCoroutine(fx, time);

        if (fx != null)
        {
            fx.lifeTimeRemine = 0.0f;

            fx.Stop();

            // The return to the pool waits, one frame at a time, until Alive is false.
            while (fx.Alive())
                yield return null;

            GameObjectPool.Delete(fx.gameObject);
        }
    }

	public IEnumerator StopEmitAndDestroy ()
    {
		// Emission stops and mesh renderers are hidden, so particles already spawned live out
		// their lifetime before the object goes back to the pool.
		this.StopParticleEmit ();
		if ( mRenderer != null )
		{
			for ( int i = 0; i < mRenderer.Length; i++ )
			{
				mRenderer[i].enabled = false;
			}
		}

		// Alive also counts an active lightning bolt, which this method leaves on, so the object
		// stays out of the pool while the bolt is active.
		while ( this.Alive () )
			yield return null;

		GameObjectPool.Delete ( this.gameObject );
	}

    public void SetSourceAndDestination(GameObject src, GameObject dest)
    {
        // Init runs first so the bolt is found even when this is called before Start.
        if (!wasInitialize)
        {
            Init();
        }

        if (mLightningBolt != null && mLightningBolt != null)
        {
            LightningBoltScript script = mLightningBolt;
            script.StartObject = src;
            script.EndObject = dest;
            script.Clear();
        }
    }
}
