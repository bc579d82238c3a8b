/*
 * A settings popup that needs no prefab. Awake gives the inherited anchor and panel arrays empty
 * values, creates a SettingsController and passes the popup to
 * GalacticDisplayPlugin.InstallSettings. Opening refreshes the controller before the base open
 * runs, and OnDestroy disposes it.
 */
using System.Collections;
using GalacticDisplay;
using TordeVia;
using UnityEngine;

public class OptionPopup : BasePopup
{
    public SettingsController Settings { get; private set; }

    /// <summary>
    /// Creates a bare GameObject on the given layer. Unity runs Awake inside AddComponent on an
    /// active object, so Settings already exists when this returns.
    /// </summary>
    public static OptionPopup CreateStandalone(int layer)
    {
        return new GameObject("Modern Settings") { layer = layer }.AddComponent<OptionPopup>();
    }

    private void Awake()
    {
        this.guideAnchorPoints = new Transform[0];
        this.anchorTarget = new UIRect[0];
        this.childPanelList = new UIPanel[0];

        Settings = new SettingsController();
        GalacticDisplayPlugin.InstallSettings(this);
    }

    private void OnDestroy()
    {
        if (Settings != null)
            Settings.Dispose();
    }

    public override bool OnBackButton()
    {
        SettingsTheme.Click(true);
        return base.OnBackButton();
    }

    public void UpdateUI()
    {
        Settings.Refresh();
    }

    public override IEnumerator OpenPopupAsync(string parameter)
    {
        this.UpdateUI();
        return base.OpenPopupAsync(parameter);
    }
}
