/*
 * Runs a minimap: Initialize works out a per-axis scale from world units to minimap pixels, and
 * the Convert helpers use it to map world X/Z to minimap-local X/Y and back. One pooled icon per
 * unit is kept by entity id and refreshed every frame by OnUpdate, which Initialize subscribes to
 * the current UI's update event and OnDestroy unsubscribes. Touching the map either drags the
 * follow camera's target or, in ping mode, sends a ping that starts a cooldown and an alpha fade.
 * Zoom, follow-camera, AR theme and UI-visibility buttons are kept in sync with FollowCamera.
 * Initialize must run first, because until then scale is zero and every icon sits at the origin.
 */
using GalacticHUD;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MinimapHandler : MonoBehaviour
{
    [SerializeField]
    BoxCollider2D collider;
    [SerializeField]
    UITexture texture;
    [SerializeField]
    TweenColor textureColorTween;
    [SerializeField]
    Vector2 constraint = Vector2.zero;
    [SerializeField]
    Transform root;
    [SerializeField]
    GameObject prefab;
    [SerializeField]
    GameObject indicator;

    [SerializeField]
    GameObject zoomIconGroup;
    [SerializeField]
    UISprite zoomIcon;
    [SerializeField]
    UILabel zoomIconLabel;

    /// <summary>
    /// Live icons keyed by unit EntityID. OnUpdate drops dead units' icons from here, except leader
    /// and tower icons.
    /// </summary>
    Dictionary<int, MinimapEntity> entitys = new Dictionary<int, MinimapEntity>();
    /// <summary>
    /// Deactivated icons waiting for reuse. Both create paths take from here before allocating from
    /// the pool.
    /// </summary>
    List<MinimapEntity> deathList = new List<MinimapEntity>();
    public Transform[] want_rotate;

    /// <summary>
    /// Minimap pixels per world unit on each axis, set in Initialize.
    /// </summary>
    private Vector2 scale;
    bool isDragging;
    [SerializeField]
    private float speed;
    Vector2 startDragPix = Vector2.zero;
    Vector2 prevDragPix = Vector2.zero;
    /// <summary>
    /// float.MaxValue means blind sight is off. Any other value makes OnUpdate hide or unhide icons
    /// through SensoredByAbility.
    /// </summary>
    float sqrSensoredSight;

    /// <summary>
    /// Holds the keys to delete after the OnUpdate loop, because a Dictionary cannot be changed
    /// while it is being enumerated.
    /// </summary>
    List<int> removeEntityId = new List<int>();
    /// <summary>
    /// Passed by ref to TouchHelper, which accumulates the drag distance in it.
    /// </summary>
    List<float> draggedLengthsList = new List<float>();

    /// <summary>
    /// While true, the next press on the map sends a ping instead of starting a drag.
    /// </summary>
    public bool isSendingPing;
    public GameObject PingButton;
    public GameObject PingButtonBG;
    public AudioClip PingSe;
    public List<GameObject> effects;

    public UISprite pingBlock;
    /// <summary>
    /// False while the ping cooldown runs, which blocks OnClickPingBTN.
    /// </summary>
    public bool isPossible = true;
    public float pingIntervalTime = 3.0f;
    float pingCoolTime;
    /// <summary>
    /// Handles are kept so a running coroutine can be stopped before it is restarted, leaving at
    /// most one of each active.
    /// </summary>
    TordeVia.SWCoroutine coolTimerEnumerator;
    TordeVia.SWCoroutine pingAlphaEnumerator;

    public UIWidget widget;
    public float pingEventTime = 5.0f;
    public float disableAlpha = 0.7f;
    public float enableAlpha = 1.0f;
    public AnimationCurve curve;
    float dt;

    /// <summary>
    /// Changed only by reading FollowCamera.Active.ZoomMode after a zoom call.
    /// </summary>
    private FollowCamera.eMode curZoomMode = FollowCamera.eMode.Max;

    [SerializeField]
    GameObject mapIconToggle;
    [SerializeField]
    GameObject mapIconDisableToggle;
    [SerializeField]
    GameObject uiIconToggle;
    [SerializeField]
    GameObject uiIconDisableToggle;

    [SerializeField]
    GameObject followCamGroup;
    [SerializeField]
    UISprite followCamImg;
    [SerializeField]
    GameObject followCamImg_Effect;

    [SerializeField]
    GameObject toolTip_FollowCam;
    [SerializeField]
    GameObject toolTip_ZoomBtm;
    
    [SerializeField]
    InGameTooltip stateToolTip_FollowCam;
    [SerializeField]
    UILabel stateToolTip_FollowCam_Label;

    void Start()
    {
        mapIconToggle.SetActive(false);
        uiIconToggle.SetActive(false);
        // The ping button appears only in the four 2vs2 modes.
        if (MainSystem.level.mode == BattleEnum.Clan_Friendly_2vs2 ||
            MainSystem.level.mode == BattleEnum.Clan_Other_2vs2 ||
            MainSystem.level.mode == BattleEnum.On_2vs2 || 
            MainSystem.level.mode == BattleEnum.Arcade_2vs2)
        {
            PingButton.SetActive(true);
        }
        else
        {
            PingButton.SetActive(false);
        }

        if(MainSystem.level.mode == BattleEnum.Arcade_TotalWar)
        {
            zoomIconGroup.SetActive(false);
        }

        // An AR replay hides the zoom buttons and shows the map-theme and UI toggles with their
        // "disabled" overlays off.
        if(MainSystem.ui.current is Replay && Replay.IsArEnabled())
        {
            zoomIconGroup.SetActive(false);
            mapIconToggle.SetActive(true);
            mapIconDisableToggle.SetActive(false);
            uiIconToggle.SetActive(true);
            uiIconDisableToggle.SetActive(false);
        }

        // In Off_Rune_AT the map and indicator are hidden and the collider is disabled, so the map
        // takes no touches.
        if(MainSystem.level.mode == BattleEnum.Off_Rune_AT)
        {
            indicator.gameObject.SetActive(false);
            texture.gameObject.SetActive(false);
            collider.enabled = false;
        }
        // Outside the tutorial, each tip shows until its stored flag has been set to true by the
        // matching OnClick_Tooltip handler.
        if (MainSystem.level.mode != BattleEnum.Off_Tutorial)
        {
            if (DraveLioDK.HasKey("Camera.TipFollowCam") && DraveLioDK.GetBool("Camera.TipFollowCam", false)) toolTip_FollowCam.SetActive(false);
            else toolTip_FollowCam.SetActive(true);

            if (DraveLioDK.HasKey("Camera.TipZoomBtn") && DraveLioDK.GetBool("Camera.TipZoomBtn", false)) toolTip_ZoomBtm.SetActive(false);
            else toolTip_ZoomBtm.SetActive(true);
        }
        stateToolTip_FollowCam.SetActive(false);
    }

    void OnDestroy()
    {
        // Destroys only the icons still registered. Icons parked in deathList and broken-tower
        // icons are not destroyed here.
        foreach (var item in entitys)
        {
            if (item.Value != null)
                Destroy(item.Value.gameObject);
        }
        entitys.Clear();

        // Guarded because the current UI may already be gone during teardown.
        if(MainSystem.ui.current != null)
            MainSystem.ui.current.OnUpdate -= OnUpdate;
        GameObjectPool.Clear(prefab);
    }

    /// <summary>
    /// _size is the world extent the minimap texture covers. For example, a texture 400 wide with
    /// _size.x 200 gives scale.x 2, so world x 50 lands at local x 100.
    /// </summary>
    void Initialize(Vector2 _size)
    {
        Texture texture_rgb = ResourceManager.Load<Texture>(Map.GetDataPathByStageId(MainSystem.level.stageId, LevelResourceType.ResourceMinimapRGB));
        Texture texture_a = ResourceManager.Load<Texture>(Map.GetDataPathByStageId(MainSystem.level.stageId, LevelResourceType.ResourceMinimapA));

        texture.material.mainTexture = texture_rgb;
        texture.material.SetTexture("_Mask", texture_a);

        // Dividing texture pixels by world size makes ConvertWorldToLocal a plain multiply and
        // ConvertLocalToWorld a divide.
        scale = new Vector2(texture.localSize.x / _size.x, texture.localSize.y / _size.y);

        constraint.x = GameBridge.GetMapWide(MainSystem.level.id) * scale.x - 40;// margin 20pix
        constraint.y = GameBridge.GetMapHeight(MainSystem.level.id) * scale.y - 40;// margin 20pix

        Vector2 value = Vector2.one;
        value.x = texture.localSize.x;
        // The collider matches the texture width, but its height is twice the scaled map height
        // rather than the texture height.
        value.y = GameBridge.GetMapHeight(MainSystem.level.id) * 2 * scale.y;
        collider.size = value;

        GameObjectPool.PreAllocPool(prefab, 20);
        // Subscribing here ties per-frame updates to initialization. Each extra call adds another
        // subscription.
        MainSystem.ui.current.OnUpdate += OnUpdate;
        sqrSensoredSight = float.MaxValue;
    }

    public void Initialize(float _size)
    {
        // Doubles the value before using it, so a radius of 150 becomes a 300 by 300 extent.
        Initialize(Vector2.one * _size * 2f);
    }

    public void SetRotation()
    {
        // Every transform in want_rotate gets the same Z rotation, the faction angle.
        Quaternion rot = Quaternion.Euler(0f, 0f, Map.factionAngle);

        for( int i = 0, end = want_rotate.Length; i < end; i++ )
        {
            want_rotate[i].localRotation = rot;
        }
    }

    /// <summary>
    /// Reuses the oldest parked icon if there is one; otherwise it takes one from the pool and
    /// parents it under root. The icon is stored under the unit's EntityID, replacing any icon
    /// already there.
    /// </summary>
    public void CreateMinimapEntity(Unit _unit)
    {
        MinimapEntity minimap = null;

        if (deathList.Count > 0)
        {
            minimap = deathList[0];
            minimap.gameObject.SetActive(true);
            deathList.RemoveAt(0);
        }
        else
        {
            GameObject go = GameObjectPool.New(prefab);
            go.SetParent(root);
            go.SetActive(true);
            minimap = go.GetComponent<MinimapEntity>();
        }

        minimap.CreateMinimapEntity(_unit, ConvertWorldToLocal(_unit.position));
        entitys[_unit.EntityID] = minimap;

        // Outside replay and observer modes, a unit that blind sight should hide starts hidden
        // instead of waiting for the next OnUpdate.
        if (MainSystem.level.mode != BattleEnum.Replay && MainSystem.level.mode != BattleEnum.Observer && SensoredByAbility(_unit, minimap.IconType))
        {
            minimap.SetHideState(MinimapIconState.Hide);
        }
    }

    /// <summary>
    /// Gets an icon the same way as CreateMinimapEntity but never adds it to entitys. OnUpdate
    /// therefore never moves, hides or recycles it.
    /// </summary>
    public void AddBrokenTower( Vector3 worldPos, int unitId, TeamType _teamType)
    {
        MinimapEntity minimap = null;

        if (deathList.Count > 0)
        {
            minimap = deathList[0];
            minimap.gameObject.SetActive(true);
            deathList.RemoveAt(0);
        }
        else
        {
            GameObject go = GameObjectPool.New(prefab);
            go.SetParent(root);
            go.SetActive(true);
            minimap = go.GetComponent<MinimapEntity>();
        }

        minimap.CreateBrokenTower(unitId, ConvertWorldToLocal(worldPos), _teamType);
    }

    /// <summary>
    /// Updates for ids without an icon are ignored.
    /// </summary>
    public void UpdateMinimapEntity(Unit _unit)
    {
        if (!entitys.ContainsKey(_unit.EntityID)) return;

        entitys[_unit.EntityID].UpdateMinimapEntity(_unit);
    }

    public void ChangeTeamMinimapEntity( Unit _unit )
    {
        if( !entitys.ContainsKey( _unit.EntityID ) ) return;

        entitys[_unit.EntityID].ChangeTeamMinimapEntity(_unit.team);
    }

    public void VisibleMinimapEntity(Unit _unit, bool _visible)
    {
        if (entitys.ContainsKey(_unit.EntityID))
        {
            MinimapEntity visibleMinimapEntity = entitys[_unit.EntityID];
            visibleMinimapEntity.UpdateVisible(_visible);
        }
    }

    /// <summary>
    /// With false, blind sight turns off. With true, it stores the squared detect range, for
    /// example 10 becomes 100. If there is no player unit, the previous value is kept.
    /// </summary>
    public void SetBlindSightRange( bool _active )
    {
        if( !_active )
        {
            sqrSensoredSight = float.MaxValue;
            return;
        }

        Unit player = UnitManager.GetPlayerUnit( true );

        if( player )
        {
            sqrSensoredSight = player.property.DetectRange * player.property.DetectRange;
        }
    }

    /// <summary>
    /// Always switches blind sight off. When active is false, it also unhides every icon and clears
    /// and restores each unit's HUD sensored state.
    /// </summary>
    public void ActiveBlindSight( bool active )
    {
        sqrSensoredSight = float.MaxValue;
        if( active ) return;

        foreach( var val in entitys )
        {
            val.Value.SetHideState( MinimapIconState.Unhide );
            
            var unit = UnitManager.GetUnit(val.Key);

            if(unit != null && unit.HUD != null)
            {
                unit.HUD.Sensored = false;
                unit.HUD.UpdateVisiblity(unit, HUDItem.enumUpdateVisiblity.UV_Restore, true);
            }
        }
    }

    /// <summary>
    /// Returns true, meaning the icon should be hidden, only when blind sight is on and the unit
    /// exists and is alive. It is then true if the player is dead, or if the unit is not the player
    /// and its icon is a hero, leader or tower. Any other icon type returns false.
    /// </summary>
    bool SensoredByAbility( Unit _unit, MinimapIcon icon_type )
    {
        bool isSensored = false;

        Unit player = UnitManager.GetPlayerUnit(true);

        if( player == null )
        {
            return false;
        }

        if( sqrSensoredSight != float.MaxValue && _unit && !_unit.isDead )
        {
            if( player.isDead )
            {
                isSensored = true;
            }
            else if( player == _unit )
            {
                isSensored = false;
            }
            else
            {
                switch( icon_type )
                {
                case MinimapIcon.Hero:
                case MinimapIcon.Leader:
                case MinimapIcon.TowerNormal:
                case MinimapIcon.TowerAttacked:
                {
                    isSensored = true;

                    // Besides returning true, this marks the unit's HUD as sensored so the HUD
                    // hides along with the icon.
                    _unit.HUD.Sensored = true;
                    _unit.HUD.SetPostPass(_unit, HUDItem.enumUpdateVisiblity.UV_Restore, false, true);
                } break;
                }
            }
        }

        return isSensored;
    }

    void OnUpdate()
    {
        removeEntityId.Clear();

        foreach (var item in entitys)
        {
            Unit unit = UnitManager.GetUnit(item.Key);

            // Hide state is reevaluated every frame while blind sight is on, so icons come back
            // when the condition ends.
            if( sqrSensoredSight != float.MaxValue && MainSystem.level.mode != BattleEnum.Replay && MainSystem.level.mode != BattleEnum.Observer )
            {
                if( SensoredByAbility( unit, item.Value.IconType ) )
                {
                    item.Value.SetHideState( MinimapIconState.Hide );
                }
                else
                {
                    item.Value.SetHideState( MinimapIconState.Unhide );
                }
            }

            // A missing or dead unit's icon is deactivated with an effect. Leader and tower icons
            // stay registered so they remain on the map. Every other icon is parked for reuse and
            // its key is queued for removal.
            if (unit == null || unit.IsDeath)
            {
                item.Value.SetActiveState(MinimapIconState.Deactive, withEffect: true);

                MinimapIcon icon_type = item.Value.IconType;

                switch( icon_type )
                {
                case MinimapIcon.Leader:
                case MinimapIcon.TowerAttacked:
                case MinimapIcon.TowerNormal:
                {}break;
                default:
                {
                    if( unit != null && unit.HUD != null )
                    {
                        unit.HUD.Sensored = false;
                    }

                    deathList.Add(item.Value);
                    removeEntityId.Add(item.Key);
                }break;
                }
            }
            else
            {
                // A leader is moved and activated only while it is not dead. Otherwise its icon
                // keeps its last state and position.
                if( unit.IsLeader )
                {
                    if( !unit.isDead )
                    {
                        item.Value.transform.localPosition = ConvertWorldToLocal(unit.position);
                        item.Value.SetActiveState(MinimapIconState.Active, true, unit);
                    }
                }
                else
                {
                    item.Value.SetActiveState(MinimapIconState.Active, true, unit);

                    item.Value.transform.localPosition = ConvertWorldToLocal(unit.position);

                    // Squads with Mass 2 or 3 turn their icon with the unit's yaw. For example,
                    // factionAngle 0 and yaw 90 give a Z rotation of 60 - 90 = -30.
                    if (item.Value.IconType == MinimapIcon.Squad)
                    {
                        //squad
                        if (unit.property.Mass == 2 || unit.property.Mass == 3)
                        {
                            var temp = unit.transform.rotation.eulerAngles;
                            temp.x = 0;
                            temp.z = Map.factionAngle + 60 - temp.y;
                            temp.y = 0;
                            item.Value.transform.rotation = Quaternion.Euler(temp);
                        }
                    }
                }
            }
        }

        // Removal happens here, after enumeration, and before the camera early return, so it is
        // never skipped.
        for (int i = 0, cnt = removeEntityId.Count; i < cnt; ++i)
        {
            entitys.Remove(removeEntityId[i]);
        }

        // Without an active follow camera, neither the indicator nor dragging is updated.
        if(FollowCamera.Active == null)
        {
            return;
        }

        Vector3 _position = ConvertWorldToLocal(FollowCamera.Active.GetTargetPosition());

        // clamp position
        _position.x = Mathf.Clamp(_position.x, -constraint.x, constraint.x);
        _position.y = Mathf.Clamp(_position.y, -constraint.y, constraint.y);

        indicator.transform.localPosition = _position;
        
        // drag
        if (isDragging)
        {
            // Adds this frame's movement since the last applied point to the running drag length.
            Vector2 drag = TouchHelper.GetPosition();
            TouchHelper.AddedDraggLength(Vector3.Distance(drag, prevDragPix), ref draggedLengthsList);

            // The camera moves only after the accumulated drag passes the configured range, scaled
            // by screen resolution, so small finger jitter on a press does not move it.
            // prevDragPix advances only once the target has moved.
            if (MainSystem.config.DragCheckRange * MainSystem.SCREEN_RESOLUTION_SCALE.x < TouchHelper.GetDraggLength(ref draggedLengthsList))
            {
                // clamp position
                Vector3 pos = ConvertScreenToLocal(drag);
                pos.x = Mathf.Clamp(pos.x, -constraint.x, constraint.x);
                pos.y = Mathf.Clamp(pos.y, -constraint.y, constraint.y);

                FollowCamera.Active.SetTargetPosition(ConvertLocalToWorld(pos));
                prevDragPix = drag;
            }
        }
    }

    /// <summary>
    /// Called on both press and release. In ping mode the first call sends the ping and
    /// SendPingSignal clears the mode, so the release that follows is treated as an ordinary
    /// release.
    /// </summary>
    public void OnPress(bool _isPress)
    {
        if (isSendingPing)
        {
            // Converts the touch to world X/Z by dividing by scale, without the clamp that
            // ConvertLocalToWorld applies.
            Vector3 sendPos = ConvertScreenToLocal(TouchHelper.GetPosition());
            sendPos.x /= scale.x;
            sendPos.z = sendPos.y / scale.y;
            sendPos.y = 0;
            SendPingSignal(sendPos);
        }
        else
        {
            isDragging = _isPress;
            if (isDragging)
            {
                Replay ui = MainSystem.ui.Get<Replay>();
                // A replay that follows a hero is detached from that hero so the drag can move the
                // camera freely.
                if (ui && ui.UseFollowCamera)
                {
                    ui.ChangePlayerHero(null);
                }


                if (FollowCamera.Active != null)
                {
                    // The camera jumps to the touched point at once. Later moves wait for the drag
                    // threshold in OnUpdate.
                    prevDragPix = startDragPix = TouchHelper.GetPosition();
                    Vector3 pos = ConvertScreenToLocal(TouchHelper.GetPosition());
                    pos.x = Mathf.Clamp(pos.x, -constraint.x, constraint.x);
                    pos.y = Mathf.Clamp(pos.y, -constraint.y, constraint.y);
                    FollowCamera.Active.SetTargetPosition(ConvertLocalToWorld(pos));
                }
            }
            else
            {
                // On release the camera is reattached to a unit. A replay uses the focused player,
                // an observer uses the observed target, and normal play uses the player's own unit
                // only while it is alive.
                Replay replay = MainSystem.ui.Get<Replay>();
                if (replay)
                {
                    if (replay.UseFollowCamera)
                    {
                        var pData = UnitManager.GetPlayerData(MainSystem.FocusUsn);
                        if (pData != null)
                        {
                            FollowCamera.Active.SetTarget(pData.unit.transform);
                        }
                    }
                }
                else if (MainSystem.IsObserver)
                {
                    Game ui = MainSystem.ui.Get<Game>();

                    if (ui && ui.GetObserver().UseFollowCamera)
                    {
                        var pData = UnitManager.GetPlayerData(MainSystem.observerInfo.gameTargetUsn);
                        if (pData != null)
                        {
                            FollowCamera.Active.SetTarget(pData.unit.transform);
                        }
                    }
                }
                else
                {
                    if (UnitManager.GetPlayerUnit(true) != null && UnitManager.GetPlayerUnit(true).IsDeath == false)
                    {
                        FollowCamera.Active.SetTarget(UnitManager.GetPlayerUnit(true).transform);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Gives screen coordinates in pixels relative to the first child, the space the icons are
    /// placed in.
    /// </summary>
    Vector3 ConvertScreenToLocal( Vector3 _position )
    {
        return NGUIMath.ScreenToPixels(_position, transform.GetChild(0));
    }

    /// <summary>
    /// Clamps to the constraint and then divides by scale. Local y becomes world z and world y is
    /// zero. With scale 2, local (100, -60) becomes world (50, 0, -30).
    /// </summary>
    Vector3 ConvertLocalToWorld( Vector3 _position )
    {
        _position.x = Mathf.Clamp( _position.x, -constraint.x, constraint.x ) / scale.x;
        _position.z = Mathf.Clamp( _position.y, -constraint.y, constraint.y ) / scale.y;
        _position.y = 0;
        return _position;
    }

    /// <summary>
    /// Drops world height and maps world z to local y.
    /// </summary>
    Vector3 ConvertWorldToLocal( Vector3 _position )
    {
        _position.x = _position.x * scale.x;
        _position.y = _position.z * scale.y;
        _position.z = 0;

        return _position;
    }

    /// <summary>
    /// Squad icons react only for units with Mass 4, by refreshing their HP. Tower icons play the
    /// attacked effect. Unknown ids and other icon types are ignored.
    /// </summary>
    public void OnAttack(int entityID, bool playEff = true)
    {
        if (entitys.ContainsKey(entityID) == false)
        {
            return;
        }

        MinimapIcon icon_type = entitys[entityID].IconType;

        switch (icon_type)
        {
        case MinimapIcon.Squad:
        {
            Unit unit = UnitManager.GetUnit(entityID);

            if(unit && unit.property.Mass == 4)
            {
                entitys[entityID].OnUpdateHP();
            }
        }break;
        case MinimapIcon.TowerNormal:
        case MinimapIcon.TowerAttacked:
        {
            entitys[entityID].OnAttacktTowerEffect(playEff);
        }break;
        }
    }

    /// <summary>
    /// Follows the same icon-type rules as OnAttack, but towers refresh their HP instead of playing
    /// an effect.
    /// </summary>
    public void OnUpdateHP(int entityID)
    {
        if (entitys.ContainsKey(entityID) == false)
        {
            return;
        }

        MinimapIcon icon_type = entitys[entityID].IconType;
        
        switch (icon_type)
        {
        case MinimapIcon.Squad:
        {
            Unit unit = UnitManager.GetUnit(entityID);

            if( unit && unit.property.Mass == 4 )
            {
                entitys[entityID].OnUpdateHP();
            }
        }break;
        case MinimapIcon.TowerNormal:
        case MinimapIcon.TowerAttacked:
        {
            entitys[entityID].OnUpdateHP();
        }break;
        }
    }

    public void UpdateEntityState()
    {
        foreach (var item in entitys)
        {
            item.Value.SetTeamColor();
        }
    }

    /// <summary>
    /// Passes the given ratio straight to the icon. Unknown ids are ignored.
    /// </summary>
    public void OnForceUpdateHP(int entityID, float ratio)
    {
        if (entitys.ContainsKey(entityID) == true)
        {
            entitys[entityID].OnForceUpdateHP(ratio);
        }
    }

    /// <summary>
    /// Toggles ping mode and shows the highlight background only while the mode is on.
    /// </summary>
    public void SetTouchTrace()
    {
        isSendingPing = !isSendingPing;
        PingButtonBG.SetActive(isSendingPing);
    }

    /// <summary>
    /// Leaves ping mode, shows the ping locally, sends the team and position to the server, and
    /// starts the cooldown, restarting it if one is already running.
    /// </summary>
    public void SendPingSignal(Vector3 wordPos)
    {
        isSendingPing = false;
        PingButtonBG.SetActive(isSendingPing);
        ShowPingEffect(wordPos);
        MainSystem.pvpClient.SendRequestPingAlarm((int)UnitManager.MyTeam, wordPos.x, wordPos.y, wordPos.z);

        isPossible = false;
		if(coolTimerEnumerator != null) TordeVia.SWCoroutineManager.StopSWCoroutine(this, coolTimerEnumerator);
        coolTimerEnumerator = TordeVia.SWCoroutineManager.StartSWCoroutine(this, PingCoolTimeProc() );
    }

    /// <summary>
    /// Incoming pings only show the effect and start no cooldown. entityId is not used.
    /// </summary>
    public void onReceivePingSignal(int entityId, float x, float y, float z)
    {
        Vector3 pingPos = new Vector3(x, y, z);
        ShowPingEffect(pingPos);
    }

    public void ShowPingEffect(Vector3 wordPos)
    {
		// Restarts the alpha fade so overlapping pings begin the fade from the start.
		if(pingAlphaEnumerator != null) TordeVia.SWCoroutineManager.StopSWCoroutine(this, pingAlphaEnumerator);
        pingAlphaEnumerator = TordeVia.SWCoroutineManager.StartSWCoroutine(this, PingAlphaEnumerator() );
        
        Vector3 localPos = ConvertWorldToLocal(wordPos);
        GetEffect(0, localPos, root);

        SingleModeGame single = MainSystem.ui.Get<SingleModeGame>();
        single.OnShowPingMarker(wordPos);

        AudioManager.PlaySFX(PingSe, wordPos, AudioLoopType.NonLoop);
    }

    /// <summary>
    /// The transform's localPosition is used directly as a minimap-local position, so it must
    /// already be in minimap space.
    /// </summary>
    public void ShowLeaderDeathEffect(Transform leader)
    {
        GetEffect(4, leader.localPosition, this.root);
    }

    public void ShowLeaderSpawnEffect(Transform transform)
    {
        GetEffect(5, transform.localPosition, this.root, false);
    }

    public Transform ShowSquadSpawnEffect(Transform transform)
    {
        return GetEffect(6, transform.localPosition, this.root);
    }

    /// <summary>
    /// Takes effect prefab idx from the pool and places it under parent at the given local
    /// position. Its rotation is set to minus the faction angle, the inverse of the rotation
    /// SetRotation gives want_rotate.
    /// </summary>
    public Transform GetEffect(int idx, Vector3 pos, Transform parent, bool isRotate = true)
    {
        GameObject efxGo = GameObjectPool.New(effects[idx]);
        efxGo.SetParent(parent);
        efxGo.SetActive(true);

        Transform rotateRoot = efxGo.transform;

        rotateRoot.localScale = Vector3.one;
        rotateRoot.localPosition = pos;
        Quaternion rot = Quaternion.Euler(0, 0, 0 - Map.factionAngle);
        rotateRoot.localRotation = rot;
        return rotateRoot;
    }

    public void PlayMinimapColorTween()
    {
        // Resets the tween so each call plays it from the beginning.
        textureColorTween.enabled = true;
        textureColorTween.ResetToBeginning();
        textureColorTween.PlayForward();
    }

    /// <summary>
    /// Counts up in 0.01-second steps and drains the block's fill from 1 to 0. For example, with a
    /// 3-second interval the fill is 0.5 after 1.5 seconds. When the interval is reached, pinging
    /// is allowed again.
    /// </summary>
    public IEnumerator PingCoolTimeProc()
    {
        pingCoolTime = 0;

        while (true)
        {
            yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, 0.01f);
            pingCoolTime += 0.01f;
            float value = pingCoolTime / pingIntervalTime;
            value = 1 - value;
            value = Mathf.Clamp01(value);
            pingBlock.fillAmount = value;

            if (pingCoolTime >= pingIntervalTime)
            {
                isPossible = true;
                coolTimerEnumerator = null;
                yield break;
            }
        }
    }

    /// <summary>
    /// Sets alpha to disableAlpha, then moves it toward enableAlpha along curve in 0.1-second
    /// steps. For example, with pingEventTime 5, at 2.5 seconds it uses curve(0.5). It stops once
    /// dt passes pingEventTime.
    /// </summary>
    public IEnumerator PingAlphaEnumerator()
    {
        dt = 0;
        widget.alpha = disableAlpha;
        while (true)
        {
            yield return TordeVia.SWCoroutineManager.WaitSWCoroutine(this, 0.10f);
            dt += 0.10f;
            float value = dt / pingEventTime;
            float calValue = Mathf.Lerp(disableAlpha, enableAlpha, curve.Evaluate(value));
            widget.alpha = calValue;

            if (dt > pingEventTime)
            {
                pingAlphaEnumerator = null;
                yield break;
            }
        }
    }

    public FollowCamera.eMode GetCurZoomMode()
    {
        return curZoomMode;
    }

    /// <summary>
    /// OnZoom and OnZoomBtn do nothing while the plugin locks zoom. SetZoomMode does not check that
    /// lock.
    /// </summary>
    public void OnZoom()
    {
        if (GalacticHUDPlugin.ZoomStateLocked)
            return;

        FollowCamera.Active.SetZoomCam();
        curZoomMode = FollowCamera.Active.ZoomMode;
        SyncZoomIcon();
    }

    public void OnZoomBtn()
    {
        if (GalacticHUDPlugin.ZoomStateLocked)
            return;

        FollowCamera.Active.SetNextZoomMode();
        curZoomMode = FollowCamera.Active.ZoomMode;
        SyncZoomIcon();
    }

    public void SetZoomMode(FollowCamera.eMode mode)
    {
        FollowCamera.Active.SetZoomMode(mode);
        curZoomMode = FollowCamera.Active.ZoomMode;
        SyncZoomIcon();
    }

    /// <summary>
    /// The icon shows the mode the next press will switch to, not the current one. For modes
    /// between Min and Max, the label text is set to the name of the enum value one below the next
    /// mode.
    /// </summary>
    public void SyncZoomIcon()
    {
        FollowCamera.eMode nextMode = FollowCamera.Active.NextZoomMode;

        switch (nextMode)
        {
            case FollowCamera.eMode.Min:
                zoomIcon.spriteName = "Ingame_BTN_ZoomIn";
                NGUITools.SetActiveSelf(zoomIconLabel.gameObject, false);
                break;
            case FollowCamera.eMode.Max:
                zoomIcon.spriteName = "Ingame_BTN_ZoomOut";
                NGUITools.SetActiveSelf(zoomIconLabel.gameObject, false);
                break;
            default:
                zoomIcon.spriteName = "Ingame_BTN_ViewAll";
                zoomIconLabel.text = ((FollowCamera.eMode)nextMode - 1).ToString();
                NGUITools.SetActiveSelf(zoomIconLabel.gameObject, false); ;
                break;
        }
    }

    public bool IsZoomIn()
    {
        return curZoomMode == FollowCamera.eMode.Min;
    }

    public void CorrectTeamColor()
    {
        foreach (KeyValuePair<int, MinimapEntity> entityUnit in entitys)
        {
            Unit unit = UnitManager.GetUnit(entityUnit.Key);

            // Fills in a missing owner id, marked by -1, before the icon recolors, so team color
            // can be resolved.
            if (unit != null && unit.ownerEntityId == -1) {
                unit.ownerEntityId = UnitManager.OwnerId(unit);
            }
            entityUnit.Value.SetTeamColor();
        }
    }

    /// <summary>
    /// Only in an AR replay: moves to the next map theme, and shows the "disabled" overlay for any
    /// theme other than 0.
    /// </summary>
    public void OnMapIconClick()
    {
        if (MainSystem.ui.current is Replay && Replay.IsArEnabled())
        {
            AR.BattleViewer bv = AR.BattleViewer.GetInstance();
            int next = bv.GetNextMapTheme();
            bv.SetMapTheme(next);
            mapIconDisableToggle.SetActive(next != 0);
        }
    }

    /// <summary>
    /// An active "disabled" overlay means the UI is currently hidden, so a click shows it again.
    /// </summary>
    public void OnUiIconClick()
    {
        if (uiIconDisableToggle.activeSelf)
            ShowUi();
        else
            HideUi();
    }

    public void ShowUi()
    {
        // Adds the UI layer bit to the UI camera's culling mask, and HideUi clears it, so UI
        // rendering toggles without deactivating objects.
        var camera = MainSystem.ui.camera.cachedCamera;
        var flags = (int)LayerEnum.UI.ToFlags();
        camera.cullingMask = camera.cullingMask | flags;
        uiIconDisableToggle.SetActive(false);

    }

    public void HideUi()
    {
        var camera = MainSystem.ui.camera.cachedCamera;
        var flags = (int)LayerEnum.UI.ToFlags();
        camera.cullingMask = camera.cullingMask & ~flags;
        uiIconDisableToggle.SetActive(true);
    }

    /// <summary>
    /// Entering ping mode is blocked during the cooldown. Leaving it is always allowed through
    /// OnClickVoiceBTN and OnClickZoomBTN.
    /// </summary>
    public void OnClickPingBTN()
    {
        if(isPossible)
            SetTouchTrace();
    }

    public void OnClickVoiceBTN()
    {
        if (isSendingPing)
            SetTouchTrace();
    }
    public void OnClickZoomBTN()
    {
        if (isSendingPing)
            SetTouchTrace();
        OnZoomBtn();
    }

    public void SetActiveFollowCamGroup(bool enable)
    {
        followCamGroup.SetActive(enable);
    }

    /// <summary>
    /// With isInit set, the camera lock is ignored and no state tooltip is shown, so the initial
    /// state can be applied silently.
    /// </summary>
    public void OnClickFollowCamera(bool isInit = false)
    {
        if(!isInit && GalacticHUDPlugin.CameraStateLocked)
            return;

        FollowCamera.Active.ChangeFollowState();
        SyncFollowCameraIconImg();

        if(!isInit)
            stateToolTip_FollowCam.ShowAndHide();
    }

    public void SyncFollowCameraIconImg()
    {
        // The sprite, the tooltip text key (2 when following, 1 when not) and the effect all
        // follow IsFollowTarget. The effect shows only while not following.
        followCamImg.spriteName = FollowCamera.Active.IsFollowTarget() ? "Ingame_BTN_Follow_On" : "Ingame_BTN_Follow_OFF";
        stateToolTip_FollowCam_Label.text = StringTable.Get(string.Format("INGAME_CAMERA_BTN_{0}", FollowCamera.Active.IsFollowTarget() ? 2 : 1));
        followCamImg_Effect.SetActive(!FollowCamera.Active.IsFollowTarget());
    }

    /// <summary>
    /// Stores the flag so Start keeps this tip hidden in later sessions.
    /// </summary>
    public void OnClick_TooltipFollowCam()
    {
        toolTip_FollowCam.SetActive(false);

        DraveLioDK.SetBool("Camera.TipFollowCam", true);
    }

    public void OnClick_TooltipZoomBtn()
    {
        toolTip_ZoomBtm.SetActive(false);

        DraveLioDK.SetBool("Camera.TipZoomBtn", true);
    }
}
