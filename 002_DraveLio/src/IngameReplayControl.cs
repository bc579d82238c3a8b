/*
 * Drives the replay HUD: a progress gauge, pause and resume, and a speed button that cycles
 * through 0.5x, 1x, 2x and 4x. All playback speed goes through TimerManager.timeScaleWeight; pause
 * sets it to 0 and resume reapplies the selected speed. Start reads the total play time that
 * Update divides by.
 */
using UnityEngine;
using System;

public class IngameReplayControl : MonoBehaviour
{
    //gameSpeedconst
    enum ReplayGameSpeed
    {
        Half,
        Normal,
        Double,
        Quad,       // 4x
        MaxCount
    }

    [SerializeField] private GameObject normalToggle;
    [SerializeField] private GameObject arToggle;
    [SerializeField] private GameObject pauseEnableToggle;
    [SerializeField] private GameObject pauseDisableToggle;
    [SerializeField] private UILabel[] labelSpeed;
    [SerializeField] private UISprite timeGauge;

    /// <summary>
    /// The chosen speed is kept while paused, so resuming returns to it.
    /// </summary>
    ReplayGameSpeed gameSpeed = ReplayGameSpeed.Normal;
    /// <summary>
    /// Total replay length read once in Start; it is the denominator of the progress gauge.
    /// </summary>
    long totalGamePlayTime;

    Replay replayScene;

    void Awake()
    {
    }

    // Use this for initialization
    void Start()
    {
        totalGamePlayTime = ReplaySystem.Loader.TotalGamePlayTime;
        replayScene = MainSystem.ui.Get<Replay>();

        // Only one of the normal and AR layouts is active, depending on whether AR is enabled.
        normalToggle.SetActive(!Replay.IsArEnabled());
        arToggle.SetActive(Replay.IsArEnabled());
        pauseEnableToggle.SetActive(true);
        pauseDisableToggle.SetActive(false);

        SetGameSpeedText();
    }

    void Update()
    {
        float gaugeAmount = 0.0f;
        // Fraction of the replay played, e.g. 30000 elapsed of 120000 total gives 0.25; the gauge
        // stays at 0 without a replay scene.
        if (replayScene)
            gaugeAmount = (float)((double)(ReplaySystem.GetTime() - replayScene.ReplayGameStartTime) / (double)totalGamePlayTime);
        timeGauge.fillAmount = gaugeAmount;
    }

    public void Resume()
    {
        SetGameSpeedValue();
    }

    public void Pause()
    {
        TimerManager.timeScaleWeight = 0f;
        pauseEnableToggle.SetActive(false);
        pauseDisableToggle.SetActive(true);
    }

    #region ButtonEvent

    public void OnExitClick()
    {
        if (!replayScene.PausePopup.Opened())
            replayScene.PausePopup.Open();
    }

    public void OnPauseClick()
    {
        // A weight of about zero counts as paused.
        if (Mathf.Approximately(TimerManager.timeScaleWeight, 0))
        {
            Resume();
        }
        else
        {
            Pause();
        }
    }

    public void OnSpeedClick()
    {
        ChangeNextSpeed();
    }
    #endregion

    //GameSpeedconst

    void ChangeNextSpeed()
    {
        // Steps to the next speed and wraps from Quad back to Half.
        gameSpeed = gameSpeed + 1;
        if (gameSpeed >= ReplayGameSpeed.MaxCount)
        {
            gameSpeed = ReplayGameSpeed.Half;
        }

        SetGameSpeedValue();
        SetGameSpeedText();
    }

    public void SetGameSpeedValue()
    {
        float timeScale = 0.0f;
        switch (gameSpeed)
        {
            case ReplayGameSpeed.Half: timeScale = 0.5f; break;
            case ReplayGameSpeed.Normal: timeScale = 1f; break;
            case ReplayGameSpeed.Double: timeScale = 2f; break;
            case ReplayGameSpeed.Quad: timeScale = 4f; break;
        }

        // In modes where IsNoLeader is true, the stage's play-speed rate multiplies the speed,
        // e.g. 2x with a rate of 1.5 gives 3. Because this also shows the pause button, changing
        // speed while paused resumes playback.
        if (MainSystem.level.mode.IsNoLeader() && MainSystem.level.stageConfig != null)
            timeScale *= (float)MainSystem.level.stageConfig.Etc.PlaySpeedRate;

        TimerManager.timeScaleWeight = timeScale;
        pauseEnableToggle.SetActive(true);
        pauseDisableToggle.SetActive(false);
    }

    void SetGameSpeedText()
    {
        string gameSpeedTextValue = string.Empty;
        switch (gameSpeed)
        {
            case ReplayGameSpeed.Half: gameSpeedTextValue = "x 0.5"; break;
            case ReplayGameSpeed.Normal: gameSpeedTextValue = "x 1"; break;
            case ReplayGameSpeed.Double: gameSpeedTextValue = "x 2"; break;
            case ReplayGameSpeed.Quad: gameSpeedTextValue = "x 4"; break;
        }

        for (int i = 0; i < labelSpeed.Length; ++i)
        {
            labelSpeed[i].text = gameSpeedTextValue;
        }
    }
}
