/*
 * Wraps one ability instance that a caster applies to an owner unit, and drives how it is
 * presented. On Run it plays the effect, applies material changes and sound, shows a HUD icon and
 * restores HUD visibility; on Kill it undoes effect, material and icon, then calls Release.
 * Presentation data is looked up once in the constructor, and every handler returns early when it
 * is absent. HUD icons are reference counted per owner and prefab path through the owner's
 * abilityTableDic and the static sharedIconUI map, so several abilities share one icon instance.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

// 능력 베이스 클래스.
public class Ability : IAbility
{
    // ability object management data.
    int targetId = -1;
    int casterId = -1;
    int abilityId = -1;
    int abilityGroupId = -1;

    // ability effect, material, sound data.
    CommonEffectData commonEffectData = null;
	private bool effectPlayed;
    GameObject iconUI;
    // Shared icon per owner and prefab path, so whichever ability brings the count to zero can return it.
    static readonly Dictionary<string, GameObject> sharedIconUI = new Dictionary<string, GameObject>();


    /// <summary>
    /// The type is the id divided by 100 with integer truncation, e.g. ids 1203 and 1299 both give
    /// type 12.
    /// </summary>
    public static AbilityType GetAbilityType(int abilityId) { return (AbilityType)(abilityId / 100); }

    public static AbilityType[] moveAbilityList = { AbilityType.SelfPushPull, AbilityType.TargetMove, AbilityType.FastApproach, AbilityType.SafeFastApproach, AbilityType.MovePosition };
    public static bool IsMoveAbility(AbilityType abilityType)
    {
        // Linear scan of moveAbilityList; true only for one of its five listed types.
        return Array.FindIndex(moveAbilityList, comp => abilityType == comp) >= 0;
    }

    /// <summary>
    /// Returns the first entry that is positive and whose type is a move type; non-positive entries
    /// are skipped, and an empty array or no match yields Const.InvalidID.
    /// </summary>
    public static int GetMoveAbilityId(NmInt[] abilityList)
    {
        for(int index = 0, count = abilityList.Length; index < count;index++)
        {
            if ((int)abilityList[index] > 0
                && IsMoveAbility(GetAbilityType((int)abilityList[index])))
                return (int)abilityList[index];
        }
        return Const.InvalidID;
    }

    public bool EffectPlayed
    {
        get { return effectPlayed; }
    }

    public int OwnerID
    {
        get { return targetId; }
    }

    public int CasterID
    {
        get { return casterId; }
    }

    public int ID
    {
        get { return abilityId; }
    }

    public int GROUP_ID
    {
        get { return abilityGroupId; }
        // The new value is stored before OnChangeGroupID receives the previous one, so an override
        // can compare both; the constructor writes the field directly and fires no hook.
        set
        {
            int beforeGroupID = abilityGroupId;
            abilityGroupId = value;
            OnChangeGroupID(beforeGroupID);
        }
    }

    public bool HAS_ICON
    {
        get
        {
            // Same condition that CreateIconUI and DestroyIconUI require before they touch the
            // HUD.
            return (null != commonEffectData && commonEffectData.uiPrefabPath != null && commonEffectData.uiPrefabPath.Length > 0);
        }
    }

    public Ability(int targetID, int casterID, int abilityID, int abilityGroupID)
    {
        targetId = targetID;
        casterId = casterID;
        abilityId = abilityID;
        abilityGroupId = abilityGroupID;

        var ui = MainSystem.ui.Get<SingleModeGame>();
        if (ui != null)
        {
            // Effect data is looked up by group id first, falling back to the ability id; it stays
            // null when no SingleModeGame UI exists, which turns off every presentation handler
            // below.
            commonEffectData = ui.GetCommonEffectByAbilityID(GROUP_ID);
            if (null == commonEffectData)
                commonEffectData = ui.GetCommonEffectByAbilityID(ID);
        }
    }


    #region IAbility Member
    public virtual void Run() { OnEnter(); }

    /// <summary>
    /// OnExit runs before Release, so an overriding Release runs only after effect, material and
    /// icon have been undone.
    /// </summary>
    public virtual void Kill()
    {
        OnExit();
        Release();
    }

    public virtual void Release() { }

    public virtual void Refresh() { }

    protected virtual void OnEnter()
    {
        OnEffect(true);
        OnMaterial(true);
        OnSound();
        OnIconUI(true);

        

        // The unit looked up here is the owner, not the caster; its HUD visibility is restored
        // only while it is alive.
        Unit caster = UnitManager.GetUnit(OwnerID);
        if(caster != null && !caster.IsDeath)
        {
            caster.HUD.UpdateVisiblity(caster, HUDItem.enumUpdateVisiblity.UV_Restore, false);
        }
    }

    /// <summary>
    /// Unlike OnEnter, no sound call is made on exit.
    /// </summary>
    protected virtual void OnExit()
    {
        OnEffect(false);
        OnMaterial(false);
        OnIconUI(false);

        Unit caster = UnitManager.GetUnit(OwnerID);
        if (caster != null && !caster.IsDeath)
        {
            caster.HUD.UpdateVisiblity(caster, HUDItem.enumUpdateVisiblity.UV_Restore, false);
        }
    }

    protected virtual void OnChangeGroupID(int beforeGroupID) { }
    #endregion

    #region Method
    #region event handling.
    public virtual void OnEffect(bool play)
    {
        Unit unit = UnitManager.GetUnit(OwnerID);
        // Returns without updating effectPlayed when the owner, the effect data, its useEffect
        // flag or the effect controller is missing.
        if (unit == null || commonEffectData == null || !commonEffectData.useEffect || unit.actor.effectCtrl == null)
        {
            return;
        }

        effectPlayed = play;
        SingleModeGame ui = MainSystem.ui.Get<SingleModeGame>();
        //종속리플레이 | 순수리플레이 

        bool isRePlay = unit.IsSameTeam() || ((ui as Replay) != null);
        // When the owner's abilityContainer holds key 114, the effect plays only in the replay
        // case; otherwise it plays whenever play is true. A stop request always passes false.
        bool useTeleport = unit.abilityContainer.ContainsKey(114);

		if (commonEffectData.useLookAtEffect)
        {
            Unit sourceUnit = UnitManager.GetUnit(CasterID);
			if (sourceUnit != null)
            {
				// Only the yaw toward the caster is kept, so the effect turns horizontally and
				// never tilts; without a caster the plain signal is sent instead.
				var newLook = Quaternion.Euler(0, Quaternion.LookRotation(sourceUnit.position - unit.position, UnityEngine.Vector3.up).eulerAngles.y, 0);
                unit.actor.effectCtrl.OnSignal(commonEffectData.effect, newLook, play && (!useTeleport || isRePlay));
            }
            else
            {
                unit.actor.effectCtrl.OnSignal(commonEffectData.effect, play && (!useTeleport || isRePlay), false);
            }
        }
        else
        {
            unit.actor.effectCtrl.OnSignal(commonEffectData.effect, play && (!useTeleport || isRePlay), false);
        }
    }

    public virtual void OnMaterial(bool enable)
    {
        Unit unit = UnitManager.GetUnit(OwnerID);
        if ((unit == null) || (commonEffectData == null))
        {
            return;
        }

        // Enabling sends the material signal and then each material factor in order; disabling
        // only sends the restore signal for the material.
        if (enable)
        {
            if (commonEffectData.useMaterial && (unit.actor.materialCtrl != null))
            {
                unit.actor.materialCtrl.OnSignal(commonEffectData.material, unit.actor);
            }

            if ((commonEffectData.materialFactor != null) && (unit.actor.materialCtrl != null))
            {
                for (int i = 0, length = commonEffectData.materialFactor.Length; i < length; ++i)
                {
                    unit.actor.materialCtrl.OnFactorSignal(commonEffectData.materialFactor[i]);
                }
            }
        }
        else
        {
            if (commonEffectData.useMaterial && (unit.actor.materialCtrl != null))
            {
                unit.actor.materialCtrl.OnRestoreSignal(commonEffectData.material);
            }
        }
    }

    public virtual void OnSound()
    {
        Unit unit = UnitManager.GetUnit(OwnerID);
        if (unit != null && commonEffectData != null && commonEffectData.useSound && unit.actor.soundCtrl != null)
        {
            unit.actor.soundCtrl.OnSignal(commonEffectData.sound);
        }
    }

    public virtual void OnIconUI(bool show)
    {
        Unit owner = UnitManager.GetUnit(OwnerID);
        // Nexus owners never get an ability icon.
        if (owner != null && owner.UnitType != GameEntityMajorType.Entity_Nexus)
        {
            if (show) CreateIconUI();
            else DestroyIconUI();
        }
    }
    #endregion

    #region ui handling.
    public virtual void CreateIconUI()
    {
        // An icon this ability already holds is released first, which also decrements the shared
        // count.
        if (iconUI != null)
        {
            DestroyIconUI();
        }
        Unit owner = UnitManager.GetUnit(OwnerID);
        if (owner == null || owner.HUD == null || owner.HUD.abilityTable == null ||
            commonEffectData == null || commonEffectData.uiPrefabPath == null || commonEffectData.uiPrefabPath.Length <= 0) return;

        // When the owner already shows an icon for this prefab path, only the count rises and this
        // ability keeps no iconUI of its own; e.g. two abilities with the same path give a count
        // of 2 and one instance.
        if (owner.HUD.abilityTableDic.ContainsKey(commonEffectData.uiPrefabPath))
        {
            owner.HUD.abilityTableDic[commonEffectData.uiPrefabPath]++;
        }
        else
        {
            var assetData = ResourceManager.Load(commonEffectData.uiPrefabPath, false);
            if (assetData == null) return;
            // The loaded asset is deactivated before instancing, and the instance is activated
            // only after it is parented under the ability table.
            assetData.SetActive(false);
            iconUI = GameObjectPool.New(assetData, owner.HUD.abilityTable.gameObject, false); // hud object storage.
            if (iconUI != null)
            {
                iconUI.SetParent(owner.HUD.abilityTable.transform);
                iconUI.SetActive(true);

                owner.HUD.onUpdateAbilityTable();

                // The count entry is added only when an instance was created, so a failed load or
                // pool call leaves no entry and the next call tries again.
                owner.HUD.abilityTableDic.Add(commonEffectData.uiPrefabPath, 1);
                // The key joins owner id and path with a bar, e.g. owner 7 and path p give "7|p".
                sharedIconUI[OwnerID + "|" + commonEffectData.uiPrefabPath] = iconUI;
            }
        }
    }

    public virtual void DestroyIconUI()
    {
        Unit owner = UnitManager.GetUnit(OwnerID);
        if (owner == null || owner.HUD == null || owner.HUD.abilityTable == null ||
            commonEffectData == null || commonEffectData.uiPrefabPath == null || commonEffectData.uiPrefabPath.Length <= 0 ||
            !owner.HUD.abilityTableDic.ContainsKey(commonEffectData.uiPrefabPath)) return;
        // Each call drops one reference; the icon is torn down only when the count reaches zero.
        owner.HUD.abilityTableDic[commonEffectData.uiPrefabPath]--;
        if (owner.HUD.abilityTableDic[commonEffectData.uiPrefabPath] <= 0)
        {
            string iconKey = OwnerID + "|" + commonEffectData.uiPrefabPath;
            GameObject sharedIcon;
            // The ability that brings the count to zero may not be the one that created the icon,
            // so it takes the instance from sharedIconUI.
            if (iconUI == null && sharedIconUI.TryGetValue(iconKey, out sharedIcon)) iconUI = sharedIcon;
            sharedIconUI.Remove(iconKey);
            if (iconUI != null)
            {
                iconUI.SetActive(false);
                // The icon is detached from the HUD table before it goes back to the pool.
                iconUI.transform.parent = null;
                GameObjectPool.Delete(iconUI); // hud object storage.
            }
            iconUI = null;
            owner.HUD.onUpdateAbilityTable();
            // Removing the entry makes the next CreateIconUI for this path build a fresh instance.
            owner.HUD.abilityTableDic.Remove(commonEffectData.uiPrefabPath);
        }
    }
    #endregion
    #endregion
}
