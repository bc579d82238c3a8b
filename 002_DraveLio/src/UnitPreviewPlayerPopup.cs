/*
 * Shows a card's unit preview by loading the UnitPreview scene additively over the current one.
 * Start raises the panel above its parent and starts StartLoadLevel. That routine records the
 * current scene, loads the preview scene, clears resources and runs UnitPreviewGame.LoadLevel for
 * _unitId before revealing the render texture. Close unloads that scene, restores the recorded
 * scene, stops the level, clears unit data, resets the host UI's environment and pops the popup.
 * levelLoading and levelunLoading keep loading and closing from overlapping.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

public class UnitPreviewPlayerPopup : BasePopup
{
    [SerializeField]
    UIPanel panel;

    [SerializeField]
    UISprite loadingSprite;

    Scene _prevScene;
    SceneUIRoot _prevUiScene;

    public int _unitId;
    public GameObject[] TextSqeuence;

    public GameObject renderTexture;

    public TweenScale playTime;

    bool levelLoading;
    bool levelunLoading;

    private void Awake()
    {
        loadingSprite.alpha = 0f;
    }

    public override void Start()
    {
        if(parent != null)
        {
            panel.depth = parent.Depth + 1;
        }

        if (renderTexture != null)
        {
            renderTexture.SetActive(false);
        }

        // Runs on the system coroutine runner rather than on this popup.
        MainSystem.RunSystemCoroutine(StartLoadLevel());
    }

    IEnumerator StartLoadLevel()
    {
        using(var disableCameraEventScope = DisableCameraEventScope.Lock())
        {
            // Skips loading entirely if a close is already under way.
            if (!levelunLoading)
            {
                levelLoading = true;
                _prevUiScene = MainSystem.ui.current;
                _prevScene = MainSystem.scene;
                // load level
                loadingSprite.alpha = 1f;

                // Back button use is turned off for the whole load and turned on again only after
                // LoadLevel finishes.
                BackButtonScope.Use = false;
                AsyncOperation asyncOp = SceneManager.LoadSceneAsync(SceneEnum.UnitPreview, LoadSceneMode.Additive);

                while (!asyncOp.isDone)
                {
                    yield return null;
                }
                MainSystem.scene = SceneManager.GetSceneByPath(SceneEnum.UnitPreview);

                // Relies on the loaded scene's UnitPreviewGame being the current UI by now.
                var preview = MainSystem.ui.current as UnitPreviewGame;

                ResourceManager.Clear();
                // Yields on the routine running LoadLevel before the loading sprite is hidden and
                // the render texture shown.
                yield return MainSystem.RunSystemCoroutine(preview.LoadLevel(_unitId));


                loadingSprite.alpha = 0f;
                BackButtonScope.Use = true;
                renderTexture.SetActive(true);
                levelLoading = false;
            }
        }
    }

    public void SetRunningTime(float runningTime)
    {
        playTime.duration = runningTime;
    }

    public void SetUnitId(int unitId)
    {
        _unitId = unitId;
    }

    public IEnumerator UnloadPreviewScene()
    {
        var preview = MainSystem.ui.current as UnitPreviewGame;
        if(preview != null)
        {
            preview.PrepareDestroy();
        }
        AsyncOperation asyncOp = SceneManager.UnloadSceneAsync(SceneEnum.UnitPreview);

        // UnloadSceneAsync returns null when the scene is not loaded, in which case the wait ends
        // at once.
        while(asyncOp != null && !asyncOp.isDone)
        {
            yield return null;
        }
    }

    public override bool Close()
    {
        // A close request during loading is ignored, though it still returns true.
        if (levelLoading) return true;

        using (var disableCameraEventScope = DisableCameraEventScope.Lock())
        {
            levelunLoading = true;
            BackButtonScope.Use = false;
            // unload level
            MainSystem.RunSystemCoroutine(UnloadPreviewScene());
            MainSystem.scene = _prevScene;
            TimerManager.timeScaleWeight = 1.0f;
            UnitManager.SetIdleAllUnit();
            MainSystem.level.StopGame();
            UnitManager.PlayerDatas.Clear();
            UnitManager.entityMaskList.Clear();
            UnitManager.isInitializedCardInventory.Clear();
            MainSystem.level.Unload();
            MainSystem.ClearScene(false);

            // Resets the environment of the first host UI found, Betting before Consumption, or
            // the default render settings when neither exists.
            if (MainSystem.ui.Get<BettingUI.Betting>() != null)
            {
                MainSystem.ui.Get<BettingUI.Betting>().ResetEnv();
            }
            else if (MainSystem.ui.Get<Mission.Consumption>() != null)
            {
                MainSystem.ui.Get<Mission.Consumption>().ResetEnv();
            }
            else
            {
                MainSystem.ResetRenderSetting();
            }

            // UNITTEST용 팝업
            if (MainSystem.ui != null)
            {
                MainSystem.ui.main.Popup.PopPopup(parent);
                BackButtonScope.Use = true;
            }
            levelunLoading = false;
        }

        return true;
    }

    public void ShowTextSequence(int index)
    {
        if (TextSqeuence == null)
        {
            return;
        }

        // An index past the end wraps to 0; a negative index matches no entry and hides them all.
        if (index >= TextSqeuence.Length)
        {
            index = 0;
        }

        for (int i = 0;i < TextSqeuence.Length; i++)
        {
            if (index == i)
            {
                TextSqeuence[i].SetActive(true);
            }
            else
            {
                TextSqeuence[i].SetActive(false);
            }
        }
    }

    public static void Show(int _cardId)
    {
        // StartLoadLevel reads _unitId, so the id must be set before that routine runs.
        MainSystem.ui.main.Popup.CreatePopup<UnitPreviewPlayerPopup>().SetUnitId(_cardId);
    }
}
