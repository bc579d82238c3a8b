/*
 * Runs a single-mode scene that previews one card's unit. Start fills material pools and builds
 * the common ability effects, and saves timer state that OnDestroy restores. LoadLevel picks the
 * team from the card id and configures the level. It then waits for the map and the card's
 * illustration prefab to load, starts the game with sampleDecks and turns off AI stage
 * transitions, which OnDestroy turns back on. PrepareDestroy hides the illustration and stops
 * scene coroutines before the scene is unloaded.
 */
using System.Collections;
using UnityEngine;

public class UnitPreviewGame : SingleModeGame, BundleManager.IPreparedScene
{
    public int LevelId;
    public int PreviewCardId;
    public Camera UiCamera;

    public GameObject HUD_Parent_Item;
    public GameObject HUD_Parent_Ability;

    TeamType _team = TeamType.Light;
    UnitPreviewGame _unitPreviewGame;

    private int cardLevel = 10;

    [SerializeField]
    private int[] sampleDecks;

    private GameObject playmaker;

    private bool isHpUI = false;
    private bool isOtherUI = false;

    public bool IsHpUI
    {
        get
        {
            return isHpUI;
        }
    }
    public bool IsOtherUI
    {
        get
        {
            return isOtherUI;
        }
    }

    protected override IEnumerator Start()
    {
        // 게임시작시 몇가지 풀을 미리 초기화 해 준다.
        TimerManager.Save();

        // Each common material gets a pool of 32; if the asset or its array is missing, no pool is
        // made and only an error is logged.
        if (commonMaterialAsset != null && commonMaterialAsset.materials != null)
        {
            for (int i = 0; i < commonMaterialAsset.materials.Length; i++)
            {
                MaterialPool.AddPool(commonMaterialAsset.materials[i], 32);
            }
        }
        else
        {
            Debug.LogError("[RESOURCE] commonMaterialAsset is Null!!!");
        }

        for (int i = 0, count = commonEffectPack.commonEffectAssetList.Count; i < count; i++)
        {
            // prefab 및 쉐이더는  미리 로딩은 되었지만, 땜빵처리를 위하여 이펙트는 Start시점에서 미리 로딩을 수행한다.
            commonEffectPack.commonEffectAssetList[i].MakeAbilityEffects();
        }

        yield return null;
    }

    public IEnumerator LoadLevel(int cardId)
    {
        PreviewCardId = cardId;

        // Integer division reads the thousands digit: 1203 gives 1 and Dark, 2105 gives 2 and
        // Light; any other id keeps the previous _team, which starts as Light.
        if (PreviewCardId / 1000 == 1)
        {
            _team = TeamType.Dark;
        }
        else if (PreviewCardId / 1000 == 2)
        {
            _team = TeamType.Light;
        }

        UnitManager.ChooseTeam(_team, TeamType.Unknown);

        // LevelId and followCamera are read from the instance registered as the current UI, not
        // from this object directly.
        _unitPreviewGame = MainSystem.ui.current as UnitPreviewGame;
        MainSystem.level.SetId(_unitPreviewGame.LevelId);
        MainSystem.level.SetStageId(40301);
        MainSystem.level.SetMode(BattleEnum.Off_PreviewUnit);
        _unitPreviewGame.followCamera.SetAllCameraData(_team, MainSystem.level.stageConfig);

        // Load level asset from bundles
        string level = MapInfo.GetMapPrefabName(_unitPreviewGame.LevelId, _team);

        // Waits for the map to finish loading before the illustration is requested and the game
        // started.
        using (var routine = MainSystem.RunSystemCoroutine(ResourceManager.LoadLevelAsync(level)))
        {
            while (!routine.IsDone) yield return null;
        }

        //스킬일러스트 로딩
        var cardProperty = GameBridge.GetCardProperty(PreviewCardId);
        string prefab = string.Format("skill_intro/{0}.prefab", cardProperty.PREVIEW);
        ResourceManager.AsyncResource _output = new ResourceManager.AsyncResource();
        yield return ResourceManager.LoadAsync<GameObject>(prefab, _output);
        // Gives the illustration asset one more frame; if it still has not loaded, the game starts
        // without it.
        if (_output.asset == null)
            yield return null;

        SetUnitStateUpdator();

        MainSystem.level.StartGame(1, 1, sampleDecks, 0);

        // TimeScale 과 상관없이 AI 가 켜질수있는 루틴 제거.
        GameBridge.AiHelper_EnableGameStageTransition(0, false);

        // Kept in playmaker so PrepareDestroy can hide it; when the asset never loaded, no
        // illustration is created.
        if (_output.asset != null)
            playmaker = ResourceManager.Instantiate(_output.asset as GameObject);
    }

    public void PrepareDestroy()
    {
        if(playmaker != null)
            playmaker.SetActive(false);
        MainSystem.KillAllSceneCoroutines();
    }

    protected override void OnDestroy()
    {
        GameBridge.AiHelper_EnableGameStageTransition(0, true);

        TimerManager.Restore();

        base.OnDestroy();
    }

    public void CreateUnitToPosition(int TeamId, int unitId, Vector3 _position, UnitExtraSetting.flag aiMode)
    {
        // Packs the team into bits 24 and up, above the unit id: TeamId 1 and unitId 5 give
        // 16777221; unitId must fit in 24 bits to stay clear of the team bits.
        UnitManager.CreateEntityFixed(0, 0, TeamId << 24 | unitId, _position, Vector3.zero, (int)aiMode, 0);
    }

    /// <summary>
    /// With both flags false, hides the UI camera and HUD root and returns before storing the
    /// flags, so IsHpUI and IsOtherUI keep their earlier values.
    /// </summary>
    public void OnGameHUD_UI(bool isHp, bool isOtherUI)
    {
        if(isHp == false && isOtherUI == false)
        {
            UiCamera.gameObject.SetActive(false);
            HUDRootObj.SetActive(false);
            return;
        }
        UiCamera.gameObject.SetActive(true);
        HUDRootObj.SetActive(true);

        this.isHpUI = isHp;
        this.isOtherUI = isOtherUI;

        // The item parent shows for either flag, the ability parent only for the other UI.
        HUD_Parent_Item.SetActive(isHp || isOtherUI);
        HUD_Parent_Ability.SetActive(isOtherUI);
    }

    public void SetCardLevel(int level)
    {        
        cardLevel = level > 0 ? level : 10;
    }

    public int GetCardCode()
    {
        // The level takes the last two decimal digits: card 1203 at level 10 gives 120310.
        return PreviewCardId * 100 + cardLevel;
    }
        
    /// <summary>
    /// Returns a new PreparedScene with nothing set on it.
    /// </summary>
    BundleManager.PreparedScene BundleManager.IPreparedScene.Prepare()
    {
        var scene = new BundleManager.PreparedScene();
        

        return scene;
    }
}
