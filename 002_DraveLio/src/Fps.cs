/*
 * Measures frame rate over windows of at least one second of unscaled time and publishes it to
 * TimerManager.fps. While the panel is enabled, it also shows the colour-coded rate and a running
 * average. Counting restarts whenever no scene is loaded or the current scene path lacks
 * sceneName.
 */
using UnityEngine;
using System;

public class Fps : UIDragDropItem {

    [SerializeField]
    private UIPanel panel = null;
    [SerializeField]
    private UILabel label = null;
    [SerializeField]
    private UILabel averageLabel = null;
    [SerializeField]
    private string sceneName = null;

    private float time = 0;
    private int frame = 0;
    int totalFrame = 1;
    float totalFps = 0.0f;

    protected override void Awake()
    {
        base.Awake();
        panel.gameObject.SetActive(false);
    }

    protected override void Update()
    {
        base.Update();

        if (MainSystem.GetCurScene() == null)
        {
            Init();
            return;
        }

        if (!string.IsNullOrEmpty(sceneName))
        {
            if(!MainSystem.GetCurScene().ScenePath.Contains(sceneName))
            {
                Init();
                return;
            }
        }

        time += Time.unscaledDeltaTime;
        frame++;

        // Example: 58 frames over 1.02 seconds give 56.86 FPS, shown green. 30 and up is green, 24
        // and up yellow, 15 and up magenta, and anything lower red.
        if (time >= 1)
        {
            float fps = TimerManager.fps = frame / time;

            if (panel.enabled)
            {
                label.text = fps.ToString("0.00 FPS");
                label.color = (fps >= 30) ? Color.green : ((fps >= 24) ? Color.yellow : ((fps >= 15) ? Color.magenta : Color.red));
            
                totalFps += fps;
                // totalFrame starts at 1 and rises after each shown sample, so it counts the
                // samples summed so far. Windows with the panel disabled are left out of the
                // average.
                float averageFps = totalFps / totalFrame;
                averageLabel.text = averageFps.ToString("0.00 AverageFPS");

                totalFrame++;
            }

            time = 0;
            frame = 0;
        }
    }

    void Init()
    {
        time = 0;
        frame = 0;
        totalFrame = 1;
        totalFps = 0.0f;
    }

    public void OnClick()
    {
        panel.enabled = !panel.enabled;
    }
}
