/*
 * Drives one minimap marker for a unit or a destroyed tower. It picks the marker's sprites,
 * rotation and team colour, shows or hides it, shows HP as a sprite fill, and starts effects
 * through the scene's minimap handler. CreateMinimapEntity or CreateBrokenTower sets the icon
 * type, team and position, then calls SetIcon and SetActiveState. Later outside calls update HP,
 * team, hide state and active state. activeState and hideState are tested with bitwise AND, so a
 * request that matches bits already stored is ignored. SetIcon ends by calling SetTeamColor, which
 * colours the main sprite from the unit's ownership and the local team.
 */
using System;
using UnityEngine;

public class MinimapEntity : MonoBehaviour
{
    [SerializeField]
    private GameObject objFace;
    [SerializeField]
    private UISprite spriteFace;
    [SerializeField]
    private GameObject objMain;
    [SerializeField]
    private UISprite spriteMain;
    [SerializeField]
    private GameObject objBG;
    [SerializeField]
    private UISprite spriteBG;
    [SerializeField]
    private TweenScale tweenScale;

    /// <summary>
    /// Only CreateMinimapEntity assigns this. Broken-tower markers keep -1, and their HP and colour
    /// lookups use -1.
    /// </summary>
    private int entityID = -1;
    private MinimapIcon iconType;
    private TeamType myTeamType = TeamType.Unknown;
    /// <summary>
    /// Server time of the last tower-attack effect. It starts at 0, so the first hit plays once the
    /// server time has reached the delay.
    /// </summary>
    private long lastDeltaTime;
    private bool isMyTeam;
    
    /// <summary>
    /// Compared with differences of TimerManager.currServerTime, so it is measured in that clock's
    /// units.
    /// </summary>
    private const float TOWER_EFFECT_DELAY = 60f;  // Don't play heavy effects too often.

    public MinimapIcon IconType
    {
        get
        {
            return this.iconType;
        }
    }
    public int EntityID
    {
        get { return entityID; }
    }

    public void OnAttacktTowerEffect(bool playEff = true)
    {
        OnUpdateHP();
        
        // The HP fill is refreshed on every call. The effect plays only for markers on the local
        // team, and at most once per TOWER_EFFECT_DELAY: with the last effect at 100, a hit at 150
        // is skipped, while a hit at 160 plays and stores 160.
        if (playEff && isMyTeam)
        {
            if (TimerManager.currServerTime - lastDeltaTime >= TOWER_EFFECT_DELAY)
            {
                lastDeltaTime = TimerManager.currServerTime;

                SingleModeGame scene = MainSystem.ui.Get<SingleModeGame>();
                scene.minimapHandler.GetEffect(2, Vector3.zero, transform);
                scene.minimapHandler.PlayMinimapColorTween();


                MinimapIcon iconType = this.iconType;
                // The scale tween restarts from its start only for tower and nexus icons. Other
                // icon types get just the handler effect and the colour tween.
                switch (iconType)
                {
                    case MinimapIcon.Tower:
                    case MinimapIcon.Nexus:
                        tweenScale.enabled = true;
                        tweenScale.ResetToBeginning();
                        tweenScale.PlayForward();
                        break;
                }
            }
        }
    }

    public void OnUpdateHP()
    {
        Unit unit = UnitManager.GetUnit(entityID);
        if (unit)
        {
            // Uses the second HP pool while it is positive, otherwise normal HP. The value is
            // clamped to the range 0 to max before dividing, so Hp 150 with MaxHp 100 gives a fill
            // of 1 and negative HP gives 0. Without a unit, the bar shows full.
            if (unit.property.SecondHp > 0)
                spriteMain.fillAmount = (Math.Max(Math.Min(unit.property.SecondHp, unit.property.MaxSecondHp), 0) / unit.property.MaxSecondHp);
            else
                spriteMain.fillAmount = (Math.Max(Math.Min(unit.property.Hp, unit.property.MaxHp), 0) / unit.property.MaxHp);
        }
        else
            spriteMain.fillAmount = 1;
    }
    public void OnForceUpdateHP(float ratio)
    {
        spriteMain.fillAmount = ratio;
    }
    public void CreateBrokenTower(int unitID, Vector3 pos, TeamType _teamType)
    {
        // The card is looked up by the unit ID divided by 100 with integer division, so 12345
        // gives card 123. If no card property exists, nothing changes.
        CardProperty tCardProperty = GameBridge.GetCardProperty(unitID / 100);
        if (tCardProperty != null)
        {
            int minimapType = tCardProperty.MINIMAP_TYPE.Value;
            hideState = MinimapIconState.Unhide;
            isMyTeam = UnitManager.IsSameTeam(_teamType);
            myTeamType = _teamType;
            iconType = (MinimapIcon)minimapType;
            transform.localPosition = pos;
            // SetIcon receives null here, so this path relies on the card's icon type not being
            // Leader or Squad, because those branches read the unit's properties.
            SetIcon(null);
            // For a Tower icon, Deactive with no effect shows the broken sprite straight away and
            // hides the background.
            SetActiveState(MinimapIconState.Deactive, false);
        }
    }
    public void CreateMinimapEntity(Unit _unit, Vector3 pos)
    {
        // Support units get no icon. The type is set to None and all three sprite objects are
        // switched off. The rest of setup, including entityID, is skipped.
        if (_unit.UnitType == GameEntityMajorType.Entity_Support)
        {
            iconType = MinimapIcon.None;

            objMain.SetActive(false);
            objBG.SetActive(false);
            objFace.SetActive(false);
        }
        else
        {
            CardProperty tCardProperty = GameBridge.GetCardProperty(_unit.property.CardId);
            if (tCardProperty != null)
            {
                int minimapType = tCardProperty.MINIMAP_TYPE.Value;
                // activeState is reset to Deactive before SetActiveState(Active) runs, because
                // that method returns early when the stored state already has the requested flag's
                // bits.
                activeState = MinimapIconState.Deactive;
                hideState = MinimapIconState.Unhide;
                isMyTeam = _unit.IsSameTeam();
                myTeamType = _unit.team;
                entityID = _unit.EntityID;
                iconType = (MinimapIcon)minimapType;
                transform.localPosition = pos;
                SetIcon(_unit);
                SetActiveState(MinimapIconState.Active, true, _unit);
            }
        }
    }

    public void UpdateMinimapEntity(Unit _unit)
    {
        SetIcon(_unit);
    }

    /// <summary>
    /// 미니맵에서 해당 entity의 팀을 바꾼다.
    /// </summary>
    /// <param name="teamType">변경할 팀 타입</param>
    public void ChangeTeamMinimapEntity(TeamType teamType)
    {
        this.myTeamType = teamType;
        // isMyTeam is recomputed against the local team so that GetTeamColor chooses ally or enemy
        // colours from the new side.
        isMyTeam = (UnitManager.MyTeam == myTeamType);
        SetTeamColor();
    }

    private Color GetTeamColor(int entityID, int ownerEntityID, GameEntityMajorType entityType)
    {
        // Colour precedence works as follows. The local player's own entity gets the leader
        // colour. Other same-team entities owned by that player get the decoy colour if they hold
        // ability key 132, otherwise the player's squad colour. Towers, nexuses and other allies
        // get the alliance colour, and other-team entities get the enemy colour. Team membership
        // comes from the isMyTeam field, not from the arguments, and black is returned when the
        // scene is missing.
        SingleModeGame scene = MainSystem.ui.Get<SingleModeGame>();
        if (scene)
        {
            if (entityID == UnitManager.originPlayerEntityID)
            {
                return scene.preset.MinimapLeader;
            }
            else
            {
                if (isMyTeam)
                {
                    if (ownerEntityID == UnitManager.originPlayerEntityID && entityType != GameEntityMajorType.Entity_Tower && entityType != GameEntityMajorType.Entity_Nexus)
                    {
                        Unit unit = UnitManager.GetUnit(entityID);
                        return unit == null || !unit.abilityContainer.ContainsKey(132) ? scene.preset.MinimapSquadMy : (Color)scene.preset.MinimapDecoy;
                    }
                    else
                    {
                        return scene.preset.MinimapSquadAlliance;
                    }
                }
                else
                {
                    return scene.preset.MinimapEnemy;
                }
            }
        }
        return Color.black;
    }



    #region Active&Hide
    /// <summary>
    /// Both fields are combined with bitwise AND, so MinimapIconState values are treated as flags.
    /// </summary>
    private MinimapIconState activeState;
    private MinimapIconState hideState;

    public void SetHideState(MinimapIconState _iconState)
    {
        // Only Leader and Squad icons react. The hide flag changes only when it shares no bits
        // with the current one; Hide then empties the fill and Unhide fills it. SetActiveState
        // reads this flag to decide on the spawn and death effects.
        switch (iconType)
        {
            case MinimapIcon.Leader:
            case MinimapIcon.Squad:
                if ((hideState & _iconState) == 0)
                {
                    hideState = _iconState;
                    switch (_iconState)
                    {
                        case MinimapIconState.Hide:
                            spriteMain.fillAmount = 0;
                            break;
                        case MinimapIconState.Unhide:
                            spriteMain.fillAmount = 1;
                            break;
                    }
                }
                break;
        }
    }
    public void SetActiveState(MinimapIconState _iconState, bool withEffect = true, Unit unit = null)
    {
        // 기존 타입과 동일타입 입력시 종료
        if (_iconState == MinimapIconState.Active || _iconState == MinimapIconState.Deactive)
        {
            // Only Active and Deactive are stored or checked here. Any other state skips this
            // block, and the switch below then runs on the previously stored activeState.
            if ((activeState & _iconState) != 0)
            {
                return;
            }
            else
            {
                activeState = _iconState;
            }
        }

        // Only an Active request makes the marker visible. A broken tower also sets visible below.
        bool visible = false;
        if (_iconState == MinimapIconState.Active)
        {
            visible = true;
        }
        switch (iconType)
        {
            case MinimapIcon.Tower:
                if (activeState == MinimapIconState.Active)
                {
                    // The sprite names follow this marker's team, while invert follows whether the
                    // local player's team is Dark.
                    spriteMain.spriteName = myTeamType != TeamType.Dark ? "Minimap_Tower2_Icon" : "Minimap_Tower_Icon";
                    spriteMain.invert = UnitManager.MyTeam == TeamType.Dark;
                    spriteBG.spriteName = myTeamType != TeamType.Dark ? "Minimap_Tower2_Icon_BG" : "Minimap_Tower_Icon_BG";
                    objMain.SetActive(true);
                    objBG.SetActive(true);
                }
                else if (activeState == MinimapIconState.Deactive)
                {
                    spriteMain.spriteName = myTeamType != TeamType.Dark ? "Minimap_Tower2_Broken_Icon" : "Minimap_Tower_Broken_Icon";
                    spriteMain.color = Color.white;
                    if (withEffect)
                    {
                        MainSystem.ui.Get<SingleModeGame>().minimapHandler.GetEffect(3, Vector3.zero, transform);
                    }
                    objMain.SetActive(true);
                    objBG.SetActive(false);
                    visible = true;
                }
                break;
            case MinimapIcon.Nexus:
                if (activeState == MinimapIconState.Deactive)
                {
                    this.spriteMain.color = Color.gray;
                }
                break;
            case MinimapIcon.Leader:
                // Leader spawn and death effects play only while the marker is hidden.
                if (hideState == MinimapIconState.Hide)
                {
                    SingleModeGame scene = MainSystem.ui.Get<SingleModeGame>();
                    if (activeState == MinimapIconState.Active)
                    {
                        scene.minimapHandler.ShowLeaderSpawnEffect(this.transform);
                    }
                    else
                    {
                        scene.minimapHandler.ShowLeaderDeathEffect(this.transform);
                    }
                }
                break;
            case MinimapIcon.Squad:
                if (activeState == MinimapIconState.Active)
                {
                    // The squad spawn effect needs withEffect and a hidden marker. Each UISprite
                    // child of the returned anchor takes the unit's team colour, and with no unit
                    // or anchor the effect stays untinted.
                    if (withEffect && hideState == MinimapIconState.Hide)
                    {
                        var anchor = MainSystem.ui.Get<SingleModeGame>().minimapHandler.ShowSquadSpawnEffect(this.transform);
                        if(anchor && unit)
                        {
                            var teamColor = GetTeamColor(unit.EntityID, unit.ownerEntityId, unit.UnitType);
                            for (int i = 0; i < anchor.childCount; i++)
                            {
                                var target = anchor.GetChild(i).gameObject.GetComponent<UISprite>();
                                if (target)
                                {
                                    target.color = teamColor;
                                }
                            }
                        }
                    }
                }
                break;
            case MinimapIcon.Healing:
                if (activeState == MinimapIconState.Active && withEffect)
                {
                    MainSystem.ui.Get<SingleModeGame>().minimapHandler.GetEffect(1, Vector3.zero, transform);
                }
                break;
            case MinimapIcon.BattlePoint:
                if (activeState == MinimapIconState.Active && withEffect)
                {
                    MainSystem.ui.Get<SingleModeGame>().minimapHandler.GetEffect(7, Vector3.zero, transform);
                }
                break;
            case MinimapIcon.Speed:
                if (activeState == MinimapIconState.Active && withEffect)
                {
                    MainSystem.ui.Get<SingleModeGame>().minimapHandler.GetEffect(8, Vector3.zero, transform);
                }
                break;
        }
        // Every path ends with a full fill, so a later SetActiveState refills a marker that
        // SetHideState emptied.
        spriteMain.fillAmount = 1;
        this.UpdateVisible(visible);
    }
    public void UpdateVisible(bool visible)
    {
        // Towers and nexuses stay shown whatever visible is, so destroyed ones keep their broken
        // or grey look on the map.
        switch (iconType)
        {
            case MinimapIcon.Tower:
            case MinimapIcon.Nexus:
                base.gameObject.SetActive(true);
                break;
            default:
                base.gameObject.SetActive(visible);
                break;
        }
    }

    public void SetTeamColor()
    {
        Unit unit = UnitManager.GetUnit(this.entityID);
        if(unit != null)
        {
            // Object-type units are always white. If no unit is found for entityID, the colour is
            // left unchanged, but the display plugin hook still runs.
            if(unit.UnitType == GameEntityMajorType.Entity_Object)
                spriteMain.color = Color.white;
            else
                spriteMain.color = GetTeamColor(unit.EntityID, unit.ownerEntityId, unit.UnitType);
        }

        GalacticDisplay.GalacticDisplayPlugin.AfterMinimapTeamColor(this);
    }
    #endregion

    #region UI Set
    /// <summary>
    /// 미니맵에서 해당 Entity 객체의 아이콘을 설정한다.
    /// </summary>
    /// <param name="_unit">대상 유닛</param>
    private void SetIcon(Unit _unit)
    {
        // Defaults show only the main sprite with no rotation. Each case overrides them, and
        // unlisted types hide the main sprite as well.
        bool withFace = false;
        bool withBG = false;
        bool withMain = true;
        Vector3 mainRotation = Vector3.zero;

        switch (iconType)
        {
            case MinimapIcon.Leader:
                objFace.SetActive(true);
                // The Leader and Squad branches dereference _unit, so callers must pass a unit for
                // these types.
                GameEntityProperty tGameEntityProp = _unit.property;
                StringTable.GetPortraitC(spriteFace, tGameEntityProp.CardId);
                spriteMain.spriteName = "Minimap_Leader_color";
                spriteBG.spriteName = "Minimap_Leader_BG";
                withFace = true;
                withBG = true;
                // The z rotation is the map's faction angle minus 30, applied to the whole marker
                // at the end, so an angle of 90 gives 60.
                mainRotation.z = Map.factionAngle - 30;
                break;
            case MinimapIcon.Squad:
                // Masses 1 to 3 pick numbered unit sprites, and mass 4 reuses the tower sprites
                // with a background. Any other mass keeps whatever sprite name was already set.
                if (_unit.property.Mass == 1)
                {
                    spriteMain.spriteName = "Minimap_Unit_Mass2";
                }
                else if (_unit.property.Mass == 2)
                {
                    spriteMain.spriteName = "Minimap_Unit_Mass3";
                }
                else if (_unit.property.Mass == 3)
                {
                    spriteMain.spriteName = "Minimap_Unit_Mass4";
                }
                else if (_unit.property.Mass == 4)
                {
                    spriteMain.spriteName = myTeamType != TeamType.Dark ? "Minimap_Tower2_Icon" : "Minimap_Tower_Icon";
                    spriteMain.invert = UnitManager.MyTeam == TeamType.Dark;
                    spriteBG.spriteName = myTeamType != TeamType.Dark ? "Minimap_Tower2_Icon_BG" : "Minimap_Tower_Icon_BG";
                    
                    withBG = true;
                }
                break;
            case MinimapIcon.Nexus:
                spriteMain.spriteName = "Minimap_nexus_Icon";
                spriteMain.invert = UnitManager.MyTeam == TeamType.Dark;
                spriteBG.spriteName = "Minimap_nexus_BG";
                withBG = true;
                break;
            case MinimapIcon.Healing:
                spriteMain.spriteName = "Minimap_Healing_Icon";
                MainSystem.ui.Get<SingleModeGame>().minimapHandler.GetEffect(1, Vector3.zero, transform);
                break;
            case MinimapIcon.BattlePoint:
                spriteMain.spriteName = "Minimap_Energy_Icon";
                MainSystem.ui.Get<SingleModeGame>().minimapHandler.GetEffect(7, Vector3.zero, transform);
                // The main object's own rotation is cleared so that only the marker's rotation,
                // set below, applies.
                objMain.transform.localRotation = Quaternion.identity;
                mainRotation.z = Map.factionAngle - 30;
                break;
            case MinimapIcon.Speed:
                spriteMain.spriteName = "Minimap_Speed_Icon";
                MainSystem.ui.Get<SingleModeGame>().minimapHandler.GetEffect(8, Vector3.zero, transform);
                objMain.transform.localRotation = Quaternion.identity;
                mainRotation.z = Map.factionAngle - 30;
                break;
            default:
                withMain = false;
                break;
        }

        objFace.SetActive(withFace);
        objMain.SetActive(withMain);
        objBG.SetActive(withBG);
        // Both sprites are resized to their source pixels after their names change. The main
        // sprite is then recoloured, and this whole sequence runs again on each
        // UpdateMinimapEntity call.
        spriteMain.MakePixelPerfect();
        spriteBG.MakePixelPerfect();
        transform.localRotation = Quaternion.Euler(mainRotation);
        SetTeamColor();
    }
    #endregion
}
