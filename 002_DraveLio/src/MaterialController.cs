/*
 * Drives timed material effects on one actor's character renderers. Signals push MaterialInstance
 * entries onto a stack, and only the last entry is applied: each tracked renderer gets a pooled
 * copy of its material, or its shader is overridden. Each frame Update ages every entry and
 * advances its curve input, then writes the top entry's curve value into its shader parameter.
 * When an expired or restored entry was on top, its pooled materials go back and the next entry is
 * applied; an empty stack restores every renderer's original material. Named float factors, a
 * short damage flash and forced theme materials use the same renderer list.
 */
using System.Collections;
using System.Collections.Generic;
using TordeVia;
using UnityEngine;

public class MaterialController : MaterialStateManager
{
    /// <summary>
    /// Tracks one renderer: the material and shader it had when collected, what is applied now, and
    /// its running damage-flash coroutine, if any.
    /// </summary>
    public class MeshRendererEffectInfo
    {
        public Renderer meshRenderer { get; private set; }
        public Material originMaterial;
        public Shader originalShader;
        public Material currMaterial;
        public Shader currentShader;
        public SWCoroutine procDamageEffect = null;

        public MeshRendererEffectInfo(Renderer renderer, Material material)
        {
            meshRenderer = renderer;
            // Both start as the same reference; the override-shader path changes the shader on
            // currMaterial, which is why RestoreMaterial puts originalShader back before
            // reassigning.
            currMaterial = originMaterial = material;
            currentShader = originalShader = material.shader;
        }

        public void RestoreMaterial()
        {
            if (originalShader != null)
                originMaterial.shader = originalShader;
            meshRenderer.material = currMaterial = originMaterial;
        }
    }
    /// <summary>
    /// One stacked effect: effectTime is its age, checked against the data's effectTime, and
    /// factorCount is the input fed to the effect curve. The cache maps each renderer to its
    /// cascading entry and stores null for renderers without one.
    /// </summary>
    public class MaterialInstance
    {
        public MaterialData materialData;
        public float effectTime;
        public float factorCount;
        public ListMap<Renderer, CascadingMaterialData> cachedCascadingMaterialData = new ListMap<Renderer, CascadingMaterialData>();

        public MaterialInstance(MaterialData materialData)
        {
            this.materialData = materialData;
        }
    }

    /// <summary>
    /// A running animation of one named shader float; the curve is looked up only when duration is
    /// positive, which is the only case in which OnFactorSignal creates one.
    /// </summary>
    public class FactorInstance
    {
        public MaterialFactorData factorData;
        public AnimationCurve aniCurve;
        public float elapsed;

        public FactorInstance(MaterialFactorData factorData)
        {
            this.factorData = factorData;

            if (factorData.duration > 0f)
            {
                var single = MainSystem.ui.Get<SingleModeGame>();
                this.aniCurve = single.GetCommonCurveByMaterialType(factorData.materialCurve);
            }
        }
    }

    public List<MeshRendererEffectInfo> meshRendererList = new List<MeshRendererEffectInfo>();
    private List<MaterialInstance> stackedMaterialList = new List<MaterialInstance>();
    private List<FactorInstance> factorList = new List<FactorInstance>();
    private bool _initialize = false;

    private int mtlMainTexPropertyID;
    private int mtlMainXPropertyID;
    private AnimationCurve aniCurve;

    private int damageEventToggleID;

    [SerializeField] private List<Material> towerThemes = new List<Material>();

    /// <summary>
    /// Returns the cascading entry whose gameObjectName equals the renderer's GameObject name, e.g.
    /// a renderer on "Body" gets the entry named "Body". The first match wins, and hits and misses
    /// are both cached, so the array is scanned at most once per renderer and instance.
    /// </summary>
    private CascadingMaterialData FindCascadingMaterialData(MaterialInstance instanceData, Renderer meshRenderer)
    {
        if (instanceData.cachedCascadingMaterialData.ContainsKey(meshRenderer))
        {
            return instanceData.cachedCascadingMaterialData[meshRenderer];
        }

        if (instanceData.materialData.cascadingData != null)
        {
            for (int i = 0, size = instanceData.materialData.cascadingData.Length; i < size; ++i)
            {
                var itr = instanceData.materialData.cascadingData[i];

                if (meshRenderer.gameObject && meshRenderer.gameObject.name == itr.gameObjectName)
                {
                    instanceData.cachedCascadingMaterialData[meshRenderer] = itr;
                    return itr;
                }
            }
        }

        instanceData.cachedCascadingMaterialData[meshRenderer] = null;
        return null;
    }


    /// <summary>
    /// Resolves the shader property IDs that InitMaterial and the damage flash read, then collects
    /// tracked renderers from the actor's cached GameObject and its children.
    /// </summary>
    public override void Init(IActor actor)
    {
        base.Init(actor);

        this.mtlMainTexPropertyID = Shader.PropertyToID("_MainTex");
        this.mtlMainXPropertyID = Shader.PropertyToID("_MainX");
        this.damageEventToggleID = Shader.PropertyToID("_EventToggle");

        InitOrigMeshRenderer(actor.cachedGameObject.GetComponentsInChildren<Renderer>());
    }

    /// <summary>
    /// Pushes a new effect on top. If Init never ran, renderers are collected lazily from the given
    /// actor. The previous top entry is released first, so its pooled materials return to the pool
    /// before InitMaterial applies the new entry.
    /// </summary>
    public void OnSignal(MaterialData _materialData, Actor _actor)
    {
        if (!_initialize)
            InitOrigMeshRenderer(_actor.GetComponentsInChildren<Renderer>());

        this.actor = _actor;

        if (stackedMaterialList.Count > 0)
            ReleaseMaterial(stackedMaterialList[stackedMaterialList.Count - 1]);

        stackedMaterialList.Add(new MaterialInstance(_materialData));
        InitMaterial();
    }


    /// <summary>
    /// Removes every entry whose data is the same object as checkMaterial; i stays put after a
    /// removal because the next entry shifts into it. Only removing the top entry swaps materials.
    /// With stack [A, B], restoring B leaves Count 1 equal to i 1, so B is released and A applied;
    /// restoring A leaves B applied.
    /// </summary>
    public void OnRestoreSignal(MaterialData checkMaterial)
    {
        for (int i = 0; i < stackedMaterialList.Count; )
        {
            var itr = stackedMaterialList[i];

            if (!object.ReferenceEquals(itr.materialData, checkMaterial))
            {
                ++i;
                continue;
            }

            stackedMaterialList.RemoveAt(i);

            if (i == stackedMaterialList.Count)
            {
                ReleaseMaterial(itr);
                InitMaterial();
            }

            // 만약 StackedMaterialList가 없으면 원래대로 되돌림
            if (stackedMaterialList.Count <= 0)
            {
                RestoreMaterial();
            }
        }

        UpdateMaterial();
    }

    public void OnFactorSignal(string factorName, float factorValue)
    {
        this.ApplyFactor(factorName, factorValue);
    }

    public void OnFactorSignal(MaterialFactorData factor)
    {
        // A zero or negative duration sets beginValue at once without animating.
        if (factor.duration <= 0f)
        {
            this.ApplyFactor(factor.name, factor.beginValue);
            return;
        }

        factorList.Add(new FactorInstance(factor));
    }

    /// <summary>
    /// Keeps only renderers whose shared material's shader name contains "Char_". Reading .material
    /// gives each kept renderer its own material instance, which becomes its origin. _initialize is
    /// set even when nothing matched, so the scan isn't repeated.
    /// </summary>
    private void InitOrigMeshRenderer(Renderer[] _meshRenderers)
    {
        for (int i = 0; i < _meshRenderers.Length; i++)
        {
            Material origMaterial = _meshRenderers[i].sharedMaterial;
            if (origMaterial == null)
                continue;

            if (origMaterial.shader.name.Contains("Char_", false))
            {
                MeshRendererEffectInfo info = new MeshRendererEffectInfo(_meshRenderers[i], _meshRenderers[i].material);
                meshRendererList.Add(info);
            }
        }
        _initialize = true;
    }

    /// <summary>
    /// Applies the top entry to every tracked renderer using the data's material, main-texture flag
    /// and parameter name, or the renderer's cascading entry when it has one. With an override
    /// shader, the current material's shader is changed in place; otherwise a pooled copy of the
    /// material is assigned. The parameter is set to 1, then UpdateMaterial writes the curve value.
    /// </summary>
    private void InitMaterial()
    {
        if (stackedMaterialList.Count <= 0)
            return;

        var instanceData = stackedMaterialList[stackedMaterialList.Count - 1];
        SingleModeGame single = MainSystem.ui.Get<SingleModeGame>();
        aniCurve = single.GetCommonCurveByMaterialType(instanceData.materialData.materialCurve);

        Material mat = instanceData.materialData.FirstMaterial;
        bool changeMainTex = instanceData.materialData.ChangeMainTex;
        string paramName = instanceData.materialData.ShaderName;

        for (int i = 0; i < meshRendererList.Count; i++)
        {
            mat = instanceData.materialData.FirstMaterial;
            changeMainTex = instanceData.materialData.ChangeMainTex;
            paramName = instanceData.materialData.ShaderName;
            Shader overrideShader = meshRendererList[i].currentShader = instanceData.materialData.OverrideShader;
            Material currentMaterial = meshRendererList[i].currMaterial;

            if (mat == null && overrideShader == null)
                return;

            var cascadingMaterial = FindCascadingMaterialData(instanceData, meshRendererList[i].meshRenderer);

            if (cascadingMaterial != null)
            {
                if (CheckValidCascadingMaterial(cascadingMaterial) == false)
                {
                    return;
                }

                mat = cascadingMaterial.material;
                changeMainTex = cascadingMaterial.changeMainTexture;
                paramName = cascadingMaterial.paramName;
            }

            Texture MainTexture = null;
            float MainX_Factor = 0f;

            // The main texture and _MainX are read before the swap so the pooled copy can take
            // over the renderer's own values.
            if (currentMaterial != null)
            {
                if (changeMainTex && currentMaterial.HasProperty(mtlMainTexPropertyID))
                    MainTexture = currentMaterial.GetTexture(mtlMainTexPropertyID);

                if (changeMainTex && currentMaterial.HasProperty(mtlMainXPropertyID))
                    MainX_Factor = currentMaterial.GetFloat(mtlMainXPropertyID);
            }
            
            if (overrideShader != null)
            {
                currentMaterial.shader = overrideShader;
            }
            else
            {
                // The pool returns null for a material that was never added, and the renderer then
                // keeps its current material.
                Material material = MainSystem.ui.Get<SingleModeGame>().MaterialPool.GetPoolMaterial(mat);

                if (material != null)
                {
                    currentMaterial = meshRendererList[i].currMaterial = material;
                    meshRendererList[i].meshRenderer.material = currentMaterial;
                }
            }


            if (currentMaterial.HasProperty(mtlMainTexPropertyID) && MainTexture)
                currentMaterial.SetTexture(mtlMainTexPropertyID, MainTexture);

            if (currentMaterial.HasProperty(mtlMainXPropertyID) && MainX_Factor > 0f)
                currentMaterial.SetFloat(mtlMainXPropertyID, MainX_Factor);

            if (paramName.Length > 0)
                currentMaterial.SetFloat(paramName, 1f);
        }

        UpdateMaterial();
    }

    /// <summary>
    /// Writes clamp01(curve(factorCount)) of the top entry into its parameter on each renderer's
    /// current material, using a cascading entry's parameter name where one applies. With
    /// factorSpeed 0.64, after deltaTimes summing to 1, factorCount is 0.64 and the curve's value
    /// there, clamped to 0..1, is written.
    /// </summary>
    private void UpdateMaterial()
    {
        if (stackedMaterialList.Count <= 0)
            return;

        var instanceData = stackedMaterialList[stackedMaterialList.Count - 1];
        string paramName = instanceData.materialData.ShaderName;

        for (int i = 0; i < meshRendererList.Count; i++)
        {
            var cascadingMaterial = FindCascadingMaterialData(instanceData, meshRendererList[i].meshRenderer);

            if (cascadingMaterial != null)
            {
                if (CheckValidCascadingMaterial(cascadingMaterial) == false)
                {
                    break;
                }

                paramName = cascadingMaterial.paramName;
            }
            meshRendererList[i].currMaterial.SetFloat(paramName, Mathf.Clamp01(aniCurve.Evaluate(instanceData.factorCount)));
        }
    }

    /// <summary>
    /// Returns the entry's pooled materials to the pool and puts each renderer back on its origin
    /// material with its original shader. An entry without FirstMaterial releases nothing, even if
    /// it has cascading entries.
    /// </summary>
    private void ReleaseMaterial(MaterialInstance instanceData)
    {
        if (instanceData == null)
            return;

        Material mat = instanceData.materialData.FirstMaterial;
        if (mat == null)
            return;

        for (int i = 0; i < meshRendererList.Count; i++)
        {
            var cascadingMaterial = FindCascadingMaterialData(instanceData, meshRendererList[i].meshRenderer);

            if (cascadingMaterial != null)
            {
                if (CheckValidCascadingMaterial(cascadingMaterial) == false)
                {
                    break;
                }

                mat = cascadingMaterial.material;
            }

            // Pool에 들어왔는지 명칭 확인
            if (meshRendererList[i].currMaterial.name != mat.name)
                break;

            MainSystem.ui.Get<SingleModeGame>().MaterialPool.ReturnMaterial(meshRendererList[i].currMaterial);

            if (meshRendererList[i].originalShader != null)
                meshRendererList[i].originMaterial.shader = meshRendererList[i].originalShader;

            meshRendererList[i].meshRenderer.material = meshRendererList[i].currMaterial = meshRendererList[i].originMaterial;
        }
    }

    /// <summary>
    /// Acts only when the stack is empty: each renderer gets its original material back, and any
    /// damage flash is stopped and its toggle cleared.
    /// </summary>
    private void RestoreMaterial()
    {
        if (stackedMaterialList.Count <= 0)
        {
            for (int i = 0; i < meshRendererList.Count; i++)
            {
                meshRendererList[i].RestoreMaterial();
                ResetDamageEffect(i);
            }
        }
    }

    /// <summary>
    /// Drops every stacked effect at once and restores the original materials; running factor
    /// animations and damage flashes are left as they are.
    /// </summary>
    public void ClearMaterial()
    {
        stackedMaterialList.Clear();

        for (int i = 0; i < meshRendererList.Count; i++)
        {
            meshRendererList[i].RestoreMaterial();
        }
    }

    /// <summary>
    /// Value is beginValue + curve(min(1, elapsed / duration)) * (endValue - beginValue). With
    /// begin 0, end 2, duration 0.5 and elapsed 0.25, a linear curve gives 0.5 * 2 = 1. The entry
    /// is applied once at or past duration, so its last value uses curve(1), and is then removed.
    /// </summary>
    private void UpdateFactor()
    {
        for (int i = 0; i < factorList.Count;)
        {
            var itr = factorList[i];
            itr.elapsed += TimerManager.deltaTime;

            float f = itr.factorData.beginValue + itr.aniCurve.Evaluate(Mathf.Min(1f, ((float)itr.elapsed) / itr.factorData.duration)) * (itr.factorData.endValue - itr.factorData.beginValue);
            this.ApplyFactor(itr.factorData.name, f);

            if (itr.elapsed >= itr.factorData.duration)
            {
                factorList.RemoveAt(i);
                continue;
            }
            ++i;
        }
    }

    /// <summary>
    /// Writes to the shared material, so the value reaches every renderer that uses that material;
    /// destroyed renderers or ones without a material are skipped.
    /// </summary>
    private void ApplyFactor(string factorName, float factorValue)
    {
        for (int i = 0; i < meshRendererList.Count; ++i)
        {
            if (meshRendererList[i].meshRenderer && meshRendererList[i].meshRenderer.sharedMaterial)
            {
                meshRendererList[i].meshRenderer.sharedMaterial.SetFloat(factorName, factorValue);
            }
        }
    }

    /// <summary>
    /// An entry expires once its age exceeds its data's effectTime, or at once while this
    /// GameObject is inactive. It then plays its end effect through the actor and is handled as in
    /// OnRestoreSignal. Live entries advance factorCount by deltaTime times factorSpeed, and
    /// afterwards the curve parameter and factor animations are updated every frame.
    /// </summary>
    private void Update()
    {
        for (int i = 0; i < stackedMaterialList.Count; )
        {
            var itr = stackedMaterialList[i];
            itr.effectTime += TimerManager.deltaTime;

            bool bRemoveMaterial = false;

            if (itr.effectTime > itr.materialData.effectTime || !this.gameObject.activeSelf) // active 여부에 따라 활성화 중지
            {
                stackedMaterialList.RemoveAt(i);

                if (!string.IsNullOrEmpty(itr.materialData.EndEffectName))
                    actor.DoSignal(new RuntimeSignalData(eSignalType.EffectPlay, itr.materialData.EndEffectName, false));

                if (i == stackedMaterialList.Count)
                {
                    ReleaseMaterial(itr);
                    InitMaterial();
                }

                // 만약 StackedMaterialList가 없으면 원래대로 되돌림
                if (stackedMaterialList.Count <= 0)
                {
                    RestoreMaterial();
                }
            }
            else
            {
                itr.factorCount += (TimerManager.deltaTime * itr.materialData.factorSpeed);
                ++i;
            }
        }

        UpdateMaterial();
        UpdateFactor();
    }

    /// <summary>
    /// A cascading entry counts only with a material and a non-empty object name.
    /// </summary>
    private bool CheckValidCascadingMaterial(CascadingMaterialData cascadingMaterial)
    {
        if (cascadingMaterial.material == null)
        {
            return false;
        }
        if (cascadingMaterial.gameObjectName.Length <= 0)
        {
            return false;
        }
        return true;
    }

    #region DamageEffect

    public void ResetDamageEffect()
    {
        for (int i = 0; i < meshRendererList.Count; i++)
        {
            ResetDamageEffect(i);
        }
    }

    /// <summary>
    /// Stops the renderer's running flash, if any, and sets _EventToggle to 0 on its material.
    /// </summary>
    public void ResetDamageEffect(int i)
    {
        if (meshRendererList[i].procDamageEffect != null)
        {
            SWCoroutineManager.StopSWCoroutine(this, meshRendererList[i].procDamageEffect);
            meshRendererList[i].procDamageEffect = null;
        }
        if (meshRendererList[i].meshRenderer && meshRendererList[i].meshRenderer.material)
        {
            meshRendererList[i].meshRenderer.material.SetInt(damageEventToggleID, 0);
        }
    }

    /// <summary>
    /// Turns _EventToggle on for 0.1 seconds and clears the handle when done; a missing renderer or
    /// material ends it at once with the handle cleared.
    /// </summary>
    IEnumerator DamageEffectAsync(int i)
    {
        if (meshRendererList[i].meshRenderer == null || meshRendererList[i].meshRenderer.material == null)
        {
            meshRendererList[i].procDamageEffect = null;
            yield break;
        }

        meshRendererList[i].meshRenderer.material.SetInt(damageEventToggleID, 1);
        yield return SWCoroutineManager.WaitSWCoroutine(this, 0.1f);
        meshRendererList[i].meshRenderer.material.SetInt(damageEventToggleID, 0);

        meshRendererList[i].procDamageEffect = null;
    }

    /// <summary>
    /// Restarts the flash on every tracked renderer, stopping any flash still running first so an
    /// older coroutine can't switch the toggle off early.
    /// </summary>
    public void OnDamageEffect()
    {
        for (int i = 0; i < meshRendererList.Count; i++)
        {
            if (meshRendererList[i].procDamageEffect != null)
            {
                ResetDamageEffect(i);
            }
            meshRendererList[i].procDamageEffect = SWCoroutineManager.StartSWCoroutine(this, DamageEffectAsync(i));
        }
    }
    #endregion

    /// <summary>
    /// Paints the tracked renderers with towerThemes[theme], so theme must be a valid index. Here
    /// renderers are collected lazily by their shared material. The theme is also recorded as each
    /// renderer's origin, so later restores return to it.
    /// </summary>
    public void SetForcedMaterial(Actor actor, int theme)
    {
        if (actor.parent == null)
            return;

        // 장애물은 제외
        if (actor.parent.UnitType == GameEntityMajorType.Entity_Object && actor.parent.property.PrefabName.Contains("base_") == false)
            return;

        if (!_initialize)
        {
            Renderer[] tes = actor.GetComponentsInChildren<Renderer>();

            for (int i = 0; i < tes.Length; i++)
            {
                Material origMaterial = tes[i].sharedMaterial;
                if (origMaterial == null)
                    continue;
                if (origMaterial.shader.name.Contains("Char_"))
                {
                    if (tes[i] != null)
                    {
                        MeshRendererEffectInfo info = new MeshRendererEffectInfo(tes[i], tes[i].sharedMaterial);
                        meshRendererList.Add(info);
                    }
                }
            }
            _initialize = true;
        }


        var mat = towerThemes[theme];

        for (int i = 0; i < meshRendererList.Count; i++)
        {
            if (meshRendererList[i].meshRenderer != null)
            {
                meshRendererList[i].meshRenderer.sharedMaterial = mat;
            }
            meshRendererList[i].originMaterial = mat;
        }
    }

    /// <summary>
    /// Gives the tracked renderers the given renderer's shared material. That material becomes
    /// their origin only when they are collected here; renderers already tracked keep their earlier
    /// origin.
    /// </summary>
    public void SetForcedMaterial(Actor actor, MeshRenderer renderer)
    {
        if (actor == null || renderer == null)
            return;

        if (!_initialize)
        {
            Renderer[] tes = actor.GetComponentsInChildren<Renderer>();

            for (int i = 0; i < tes.Length; i++)
            {
                if (tes[i].sharedMaterial == null)
                {
                    Debug.LogWarning("SharedMaterial is Null:" + tes[i].name);
                    continue;
                }

                if (tes[i].sharedMaterial.shader.name.Contains("Char_"))
                {
                    if (tes[i] != null)
                    {
                        MeshRendererEffectInfo info = new MeshRendererEffectInfo(tes[i], renderer.sharedMaterial);
                        meshRendererList.Add(info);
                    }
                }
            }
            _initialize = true;
        }

        for (int i = 0; i < meshRendererList.Count; i++)
        {
            if (meshRendererList[i].meshRenderer != null)
            {
                meshRendererList[i].meshRenderer.sharedMaterial = renderer.sharedMaterial;
            }
        }
    }

}
