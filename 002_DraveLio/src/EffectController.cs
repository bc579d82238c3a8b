/*
 * Spawns, places and stops pooled particle effects for one actor, driven by EffectData signals.
 * The OnSignal overloads either forward a Target effect to the targeted unit's own controller or
 * call a Play overload here. Most Play overloads take an instance from GetEffect, then recolour it
 * or broadcast a message in OnAfterTreatment, and position it in CalculatePosition before playing;
 * the position-and-rotation overload skips both steps. effectTable links each registered instance
 * to a "name:instanceID" key, and Stop, StopAllEffect and Unload all work from that table. Start
 * shows the default and custom effects once the parent Unit is found, and OnDisable returns
 * tracked instances to the pool a frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TordeVia;

public class EffectController : EffectStateManager
{
    /// <summary>
    /// How Stop ends matching effects: Stop calls FX.Stop directly, while StopEmitAndDestroy runs
    /// the FX's StopEmitAndDestroy coroutine through SWCoroutineManager.
    /// </summary>
    public enum FXDisableType
    {
        Stop = 0,
        StopEmitAndDestroy = 1,
    }

    /// <summary>
    /// Parent Unit found in Start; it may stay null, in which case effects place on the actor's
    /// transform, get no after-treatment, skip Target redirection and use the plain prefab instead
    /// of a mass-based derivative.
    /// </summary>
    Unit unit;
    /// <summary>
    /// Live instances keyed as "effectName:instanceID", e.g. "Spark:1234", so several instances of
    /// one effect can coexist and Stop can find them all by the "Spark:" prefix. Own-target effects
    /// are not added.
    /// </summary>
    ListMap<string, FX> effectTable = new ListMap<string, FX>();
    /// <summary>
    /// Effects set up in the Inspector and shown in Start.
    /// </summary>
    public EffectData[] defaultEffectData;
    /// <summary>
    /// Effects added at runtime through AddCustomEffectData; they play on a later
    /// ShowCustomEffectData call, or in Start if added before it runs.
    /// </summary>
    List<EffectData> customEffectDatas = new List<EffectData>();

    void Start()
    {
        // Must run before the Show calls below, since OnSignal reads unit for Target redirection,
        // derivative prefabs and placement.
        unit = GetComponentInParent<Unit>();

        ShowDefaultEffect(true);
        ShowCustomEffectData(true);
    }

    /// <summary>
    /// Plays (show true) or stops each default effect through OnSignal; does nothing until the base
    /// class has an actor.
    /// </summary>
    public void ShowDefaultEffect(bool show)
    {
        if (actor != null)
        {
            if (defaultEffectData != null)
            {
                for (int i = 0; i < defaultEffectData.Length; i++)
                {
                    OnSignal(defaultEffectData[i], show);
                }
            }
        }
    }

    /// <summary>
    /// Same as ShowDefaultEffect but for runtime-added effects, in the order they were added.
    /// </summary>
    public void ShowCustomEffectData(bool show)
    {
        if (actor != null)
        {
            if (customEffectDatas.Count > 0)
            {
                for (int i = 0; i < customEffectDatas.Count; i++)
                {
                    OnSignal(customEffectDatas[i], show);
                }
            }
        }
    }

    /// <summary>
    /// Duplicates are kept, so adding the same data twice makes ShowCustomEffectData signal it
    /// twice.
    /// </summary>
    public void AddCustomEffectData(EffectData data)
    {
        customEffectDatas.Add(data);
    }

    /// <summary>
    /// Removes one instance's table entry, rebuilding its key from the FX's data name and the
    /// GameObject instance ID in the same format GetEffect used; objects without an FX are ignored.
    /// </summary>
    void CleanUpGameObjectPool(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        FX f = obj.GetComponent<FX>();
        if (f == null)
        {
            return;
        }

        string key = string.Format("{0}:{1}", f.data.name, obj.GetInstanceID());
        if(effectTable.ContainsKey(key))
        {
            effectTable.Remove(key);
        }
    }


    IEnumerator UnloadAsync()
    {
        yield return null;
        Unload();
    }

    /// <summary>
    /// Returns every tracked instance to GameObjectPool. The count is captured up front and element
    /// 0 is taken each pass, so the loop drains the table front to back; null entries are dropped
    /// without a pool call.
    /// </summary>
    public void Unload()
    {
        if (effectTable == null)
        {
            return;
        }

        for (int i = 0, max = effectTable.Count; i < max; ++i)
        {
            FX fx = effectTable.GetAt(0);
            effectTable.RemoveAt(0);

            if (fx != null)
            {
                GameObjectPool.Delete(fx.gameObject);
            }
        }

        effectTable.Clear();
    }


    /// <summary>
    /// Defers Unload by one frame via UnloadAsync, started on MainSystem's coroutine runner rather
    /// than on this component.
    /// </summary>
    void OnDisable()
    {
        //단순히 풀로 돌려보내기만 하면 됨
        MainSystem.RunSystemCoroutine(UnloadAsync(), null);
    }

    /// <summary>
    /// Stops every tracked instance whose key starts with name + ":". The colon keeps the match
    /// exact: stopping "Spark" hits "Spark:1234" but not "Sparkle:1234". Entries stay in the table;
    /// only the FX is told to stop.
    /// </summary>
    void Stop(string name, FXDisableType fxDisableType)
    {
        name += ":";
        for (int i = 0; i < effectTable.Count; ++i)
        {
            if (effectTable.GetKeyAt(i).StartsWith(name, System.StringComparison.Ordinal) == true)
            {
                switch (fxDisableType)
                {
                    case FXDisableType.Stop:
                        effectTable.GetAt(i).Stop();
                        break;
                    case FXDisableType.StopEmitAndDestroy:
                        SWCoroutineManager.StartSWCoroutine(this, effectTable.GetAt(i).StopEmitAndDestroy());
                        break;
                }
            }
        }
    }

    public void OnStopSignal(string name)
    {
        Stop(name, FXDisableType.Stop);
    }

    public void OnStopEmitAndDestroy(string name)
    {
        Stop(name, FXDisableType.StopEmitAndDestroy);
    }

    /// <summary>
    /// Plays at an explicit world position and rotation. A Target effect is cloned, relabelled Self
    /// and handed to the target unit's controller, which places it by its own follow node; it is
    /// dropped if that unit, actor or controller is missing. All plays here as well. Stopping uses
    /// FXDisableType.Stop, not data.fxDisableType.
    /// </summary>
    public void OnSignal(EffectData data, Vector3 pos, Quaternion rot, bool play)
    {
        if (data == null)
        {
            return;
        }

        if (data.target == eEffectTarget.Target || data.target == eEffectTarget.All)
        {
            if (data.target == eEffectTarget.Target)
            {
                Unit targetUnit = unit == null ? null : UnitManager.GetUnit(unit.targetID);
                if (targetUnit != null)
                {
                    if (targetUnit.actor != null && targetUnit.actor.effectCtrl != null)
                    {
                        // Cloning leaves the shared data unchanged; relabelling as Self keeps the
                        // receiving controller from redirecting it again.
                        EffectData Data = data.Clone() as EffectData;
                        Data.target = eEffectTarget.Self;

                        targetUnit.actor.effectCtrl.OnSignal(Data, play);
                    }
                }

                return;
            }
        }

        if (play)
        {
            Play(data, pos, rot);
        }
        else
        {
            Stop(data.name, FXDisableType.Stop);
        }
    }

    /// <summary>
    /// Like the position overload, but places the effect relative to transform t through
    /// CalculatePosition; also returns early when effectTable is null.
    /// </summary>
    public void OnSignal(EffectData data, Transform t, bool play)
    {
        if (data == null || effectTable == null)
        {
            return;
        }

        if (data.target == eEffectTarget.Target || data.target == eEffectTarget.All)
        {
            if (data.target == eEffectTarget.Target)
            {
                Unit targetUnit = unit == null ? null : UnitManager.GetUnit(unit.targetID);
                if (targetUnit != null)
                {
                    if (targetUnit.actor != null && targetUnit.actor.effectCtrl != null)
                    {
                        EffectData effectData = data.Clone() as EffectData;
                        effectData.target = eEffectTarget.Self;

                        targetUnit.actor.effectCtrl.OnSignal(effectData, play);
                    }
                }

                return;
            }
        }

        if (play)
        {
            Play(data, t);
        }
        else
        {
            Stop(data.name, FXDisableType.Stop);
        }
    }

    /// <summary>
    /// Entry used by the Show methods and by forwarded Target effects. It places on
    /// data.followNode, can turn the effect 180 degrees about Y, and stops with data.fxDisableType.
    /// </summary>
    public void OnSignal(EffectData data, bool play, bool inverseRot = false)
    {
        if (data == null || effectTable == null)
        {
            return;
        }

        if (data.target == eEffectTarget.Target || data.target == eEffectTarget.All)
        {
            if (data.target == eEffectTarget.Target)
            {
                Unit targetUnit = unit == null ? null : UnitManager.GetUnit(unit.targetID);
                if (targetUnit != null)
                {
                    if (targetUnit.actor != null && targetUnit.actor.effectCtrl != null)
                    {
                        EffectData effectData = data.Clone() as EffectData;
                        effectData.target = eEffectTarget.Self;
						// realOwner carries the sending unit so TeamColor after-treatment on the
						// target colours the effect by the sender's team, not the receiver's.
						effectData.realOwner = unit;

                        targetUnit.actor.effectCtrl.OnSignal(effectData, play);
                    }
                }

                return;
            }
        }

        if (play)
        {
            Play(data, inverseRot);
        }
        else
        {
            Stop(data.name, data.fxDisableType);
        }
    }

    /// <summary>
    /// Same flow as the bool overload, but the placed effect's world rotation is then overwritten
    /// with rotation.
    /// </summary>
    public void OnSignal(EffectData data, Quaternion rotation, bool play)
    {
        if (data == null || effectTable == null)
        {
            return;
        }

        if (data.target == eEffectTarget.Target || data.target == eEffectTarget.All)
        {
            if (data.target == eEffectTarget.Target)
            {
                Unit targetUnit = unit == null ? null : UnitManager.GetUnit(unit.targetID);
                if (targetUnit != null)
                {
                    if (targetUnit.actor != null && targetUnit.actor.effectCtrl != null)
                    {
                        EffectData effectData = data.Clone() as EffectData;
                        effectData.target = eEffectTarget.Self;
						effectData.realOwner = unit;

                        targetUnit.actor.effectCtrl.OnSignal(effectData, play);
                    }
                }

                return;
            }
        }

        if (play)
        {
            Play(data, rotation);
        }
        else
        {
            Stop(data.name, data.fxDisableType);
        }
    }

    /// <summary>
    /// Takes a pooled instance of the effect's prefab and registers it unless the target is Own.
    /// Returns null when the data has no prefab, the prefab has no FX, or the pool yields nothing.
    /// With a unit, the pool gets the prefab's derivative chosen by the unit's Mass instead of the
    /// raw prefab.
    /// </summary>
    FX GetEffect(EffectData data)
    {
        FX efx = null, prefab = null;

        if (data.pathHitEffect.hitEffect == null)
        {
            return null;
        }

        prefab = data.pathHitEffect.hitEffect.GetComponent<FX>();
        if (prefab == null)
        {
            Debug.LogWarning(Debug.Append("Not available effect : ").Append(data.name), null, LogFilter.SYSTEM);
            return null;
        }

        GameObject go = GameObjectPool.New(unit == null ? data.pathHitEffect.hitEffect : prefab.GetDerivativeEffect(unit.property.Mass), gameObject, false);
        if (go == null)
        {
            return null;
        }

        efx = go.GetComponent<FX>();
        // Data is assigned after Init; CalculatePosition and the Stop keys rely on efx.data being
        // this EffectData.
        efx.Init();
        efx.data = data;

        // Own effects stay out of the table, so Stop, StopAllEffect and Unload never reach them.
        if (data.target != eEffectTarget.Own)
        {
            string key = string.Format("{0}:{1}", data.name, go.GetInstanceID());
            // An exception while adding is logged with the data instead of propagating, and the
            // instance is still returned.
            try
            {
                if (!effectTable.ContainsKey(key))
                {
                    effectTable.Add(key, efx);
                }
            }
            catch
            {
                Debug.LogWarning(data.ToString(), null, LogFilter.SYSTEM);
            }
        }

        return efx;
    }

    /// <summary>
    /// Sets the start colour of each active ParticleSystem on the effect and its children;
    /// GetComponentsInChildren includes the root object.
    /// </summary>
    void SetStartColor(Color color, FX effect)
    {
        if (effect == null)
        {
            return;
        }

        ParticleSystem[] RenderList = effect.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem p in RenderList)
        {
            p.startColor = color;
        }
    }

    /// <summary>
    /// Places the effect on the actor node named by followNode, falling back to the unit's or
    /// actor's transform, then plays it. Nothing plays when CalculatePosition returns false.
    /// </summary>
    void Play(EffectData data, bool inverseRot = false)
    {
        FX efx = GetEffect(data);

        if (efx == null)
        {
            return;
        }

        OnAfterTreatment(data, efx);

        Transform targetTransform = actor.GetNode(efx.data.followNode, unit != null ? unit.transform : actor.transform);

        if (CalculatePosition(efx, efx.transform, targetTransform) == true)
        {
            // Multiplies scale component-wise by the node's world scale, e.g. local (1,1,1) under
            // lossy (2,0.5,2) becomes (2,0.5,2). Skipped when the effect was parented to the node,
            // because it then inherits that scale already.
            if (data.applyParentScale && efx.transform.parent != targetTransform)
            {
                efx.transform.localScale = new Vector3(targetTransform.lossyScale.x * efx.transform.localScale.x, targetTransform.lossyScale.y * efx.transform.localScale.y, targetTransform.lossyScale.z * efx.transform.localScale.z);
            }

            if (inverseRot == true)
            {
                // Adds 180 degrees to the local yaw, e.g. 30 becomes 210.
                efx.transform.localEulerAngles = new Vector3(efx.transform.localEulerAngles.x, efx.transform.localEulerAngles.y + 180.0f, efx.transform.localEulerAngles.z);
            }

            efx.Play();
        }
    }

    /// <summary>
    /// Places relative to a caller-given transform, with no scale or rotation adjustment
    /// afterwards.
    /// </summary>
    void Play(EffectData data, Transform t)
    {
        FX efx = GetEffect(data);

        if (efx == null)
        {
            return;
        }

        OnAfterTreatment(data, efx);

        if (CalculatePosition(efx, efx.transform, t) == true)
        {
            efx.Play();
        }
    }

    /// <summary>
    /// No after-treatment and no CalculatePosition: offsets, follow modes and team colour are not
    /// applied here.
    /// </summary>
    void Play(EffectData data, Vector3 pos, Quaternion rot)
    {
        FX efx = GetEffect(data);

        if (efx == null)
        {
            return;
        }

        efx.transform.position = pos;
        efx.transform.rotation = rot;
        efx.Play();
    }

    void Play(EffectData data, Quaternion rot)
    {
        FX efx = GetEffect(data);

        if(efx == null)
        {
            return;
        }

        OnAfterTreatment(data, efx);
        
        Transform targetTransform = actor.GetNode(efx.data.followNode, unit != null ? unit.transform : actor.transform);

        if (CalculatePosition(efx, efx.transform, targetTransform) == true)
        {
            if (data.applyParentScale && efx.transform.parent != targetTransform)
            {
                efx.transform.localScale = new Vector3(targetTransform.lossyScale.x * efx.transform.localScale.x, targetTransform.lossyScale.y * efx.transform.localScale.y, targetTransform.lossyScale.z * efx.transform.localScale.z);
            }

            // Set last, so it replaces whatever rotation CalculatePosition applied, including the
            // offset rotation.
            efx.transform.rotation = rot;
            efx.Play();
        }
    }

    /// <summary>
    /// Runs the data's after-treatment on a freshly taken instance; it needs a unit, so effects on
    /// an actor without a Unit get none.
    /// </summary>
    void OnAfterTreatment(EffectData data, FX effect)
    {
        if(data == null || effect == null)
        {
            return;
        }

        if(unit == null)
        {
            return;
        }

        switch (data.afterTreatment)
        {
            case eAfterTreatmen.TeamColor:
                SingleModeGame game = MainSystem.ui.Get<SingleModeGame>();
                if (game != null)
                {
                    // Colour follows realOwner when a forwarded Target effect set it, otherwise
                    // this unit.
                    Unit own = (data.realOwner == null) ? unit : data.realOwner;

                    // Colour choice in order: the origin player's own unit gets my-team; a unit on
                    // another team gets enemy; a tower whose parent entity is the origin player
                    // gets my-team; anything else on my team gets alliance. E.g. an allied
                    // player's unit gets the alliance colour.
                    Color color = (own.EntityID == UnitManager.originPlayerEntityID) ? game.preset.GetMyTeamColor : (own.team != UnitManager.MyTeam) ? game.preset.GetEnemyTeamColor : ((own.parentEntityId == UnitManager.originPlayerEntityID) && (own.UnitType == GameEntityMajorType.Entity_Tower)) && (own.UnitType != GameEntityMajorType.Entity_Nexus) ? game.preset.GetMyTeamColor : game.preset.GetAllianceTeamColor;

                    SetStartColor(color, effect);
                }
                break;
            case eAfterTreatmen.SendMessage:
                // Broadcasts to PlayMaker FSMs when the message is not the empty string.
                if (data.fsmMessage != string.Empty)
                {
                    PlayMakerFSM.BroadcastEvent(data.fsmMessage);
                }
                break;
        }
    }

    /// <summary>
    /// Applies the fixed and random offsets to the new instance relative to target, by target and
    /// follow mode. Returns false only when a SelfToTarget effect has no target unit, after
    /// stopping it. followNode is cleared first so a reused pooled instance does not keep following
    /// an earlier node.
    /// </summary>
    bool CalculatePosition(FX fx, Transform trans, Transform target)
    {
        // Random parts are added to the fixed offsets, but scale comes only from randomPRS and
        // defaults to one.
        Quaternion offsetRot = Quaternion.Euler(fx.data.offset.rotation
                                               + (fx.data.randomPRS == null ? Vector3.zero : fx.data.randomPRS.GetRandomRotation()));
        Vector3 offsetPos = fx.data.offset.position
                          + (fx.data.randomPRS == null ? Vector3.zero : fx.data.randomPRS.GetRandomPosition());
        Vector3 offsetScale = (fx.data.randomPRS == null ? Vector3.one : fx.data.randomPRS.GetRandomScale());

        fx.followNode = null;

        // Source-to-destination modes: the FX gets a source (target) and a destination node, with
        // offsets handed to the FX and the rotation offset dropped.
        if (fx.data.target == eEffectTarget.SelfToTarget)
        {
            // Without a unit there is no target to look up, so the effect plays with no source and
            // destination set.
            if(unit == null)
            {
                return true;
            }

            Transform targetTrasnform = null;

            Unit targetUnit = UnitManager.GetUnit(unit.targetID);
            if (targetUnit == null)
            {
                fx.Stop();
                return false;
            }

            targetTrasnform = targetUnit.GetNode(fx.data.targetFollowNode, targetUnit.transform);

            fx.offsetPosition = offsetPos;
            fx.offsetRotation = Quaternion.identity;
            fx.offsetScale = offsetScale;
            
            fx.SetSourceAndDestination(target.gameObject, targetTrasnform.gameObject);
        }
        else if (fx.data.target == eEffectTarget.SelfToSelf)
        {
            Transform targetTrasnform = null;

            if(unit != null)
            {
                targetTrasnform = unit.GetNode(fx.data.targetFollowNode, unit.transform);
            }
            else
            {
                targetTrasnform = actor.GetNode(fx.data.targetFollowNode, actor.transform);
            }

            // No destination node found: the effect plays without source and destination.
            if (targetTrasnform == null)
            {
                return true;
            }

            fx.offsetPosition = offsetPos;
            fx.offsetRotation = Quaternion.identity;
            fx.offsetScale = offsetScale;


            fx.SetSourceAndDestination(target.gameObject, targetTrasnform.gameObject);
        }
        else
        {
            // Transform follow: Own effects follow the node through FX.followNode without being
            // reparented; other targets are parented to it and use local offsets.
            if (fx.data.follow == eEffectFollow.Transform)
            {
                if (fx.data.target == eEffectTarget.Own)
                {
                    fx.followNode = target;
                    fx.offsetPosition = offsetPos;
                    fx.offsetRotation = offsetRot;
                    fx.offsetScale = offsetScale;
                }
                else
                {
                    trans.parent = target;
                    if (fx.data.worldRotation == true)
                    {
                        // worldRotation rotates the offset position by the offset rotation but
                        // keeps the effect's rotation equal to the parent's.
                        trans.localPosition = offsetRot * offsetPos;
                        trans.localRotation = Quaternion.identity; ;
                        trans.localScale = offsetScale;
                    }
                    else
                    {
                        trans.localPosition = offsetPos;
                        trans.localRotation = offsetRot;
                        trans.localScale = offsetScale;
                    }
                }
            }
            else
            {
                // Other follow modes take the instance off the node and put it under the shared
                // FXRoot when one exists.
                if (FXRoot.go != null)
                {
                    trans.parent = FXRoot.go.transform;
                }

                // Position follow tracks the node through FX.followNode; any other mode is placed
                // once in world space.
                if (fx.data.follow == eEffectFollow.Position)
                {
                    fx.followNode = target;
                    fx.offsetPosition = offsetPos;
                    fx.offsetRotation = offsetRot;
                    fx.offsetScale = offsetScale;
                }
                else
                {
                    if (fx.data.worldRotation == true)
                    {
                        // Offset is rotated into the node's frame, e.g. offsetPos (0,1,0) with
                        // identity rotations on a node at (5,0,0) gives (5,1,0).
                        trans.position = offsetRot * target.rotation * offsetPos + target.position;

                        // OwnPosition and noneFollowRotation keep the instance's existing
                        // rotation.
                        if (fx.data.target != eEffectTarget.OwnPosition && fx.data.noneFollowRotation == false)
                        {
                            trans.rotation = target.rotation;
                        }

                        trans.localScale = offsetScale;
                    }
                    else
                    {
                        trans.position = target.rotation * offsetPos + target.position;
                        if (fx.data.target != eEffectTarget.OwnPosition && fx.data.noneFollowRotation == false)
                        {
                            trans.rotation = offsetRot * target.rotation;
                        }

                        trans.localScale = offsetScale;
                    }
                }
            }
        }

        return true;

    }

    #region StopAll

    /// <summary>
    /// Destroys every tracked instance outright rather than returning it to the pool, then empties
    /// the table; Own effects are not tracked and are not touched.
    /// </summary>
    public void StopAllEffect()
    {
        if (effectTable == null)
            return;

        for (int i = 0; i < effectTable.Count; ++i)
        {
            var fx = effectTable.GetAt(i);
            if (fx != null)
            {
                Destroy(fx.gameObject);
            }

            fx = null;
        }

        effectTable.Clear();
    }

    #endregion

    #region Lightning

    /// <summary>
    /// Stops only the first FX_Lightning found on this object or its children.
    /// </summary>
    public void StopLightning()
    {
        FX_Lightning lightning = GetComponentInChildren<FX_Lightning>();

        if (lightning != null)
        {
            lightning.OnStopLightning();
        }
    }

    #endregion
}
