using UnityEngine;
using DG.Tweening;

/// <summary>
/// 카메라 효과 Setting 데이터.
/// </summary>
[System.Serializable]
public class CameraSetting
{
    /// <summary>
    /// 프리셋 키
    /// </summary>
    public PresetEnum presetKey;

    /// <summary>
    /// 세팅 그룹
    /// </summary>
    public SettingGroup settingGroup;

    /// <summary>
    /// 위치
    /// </summary>
    public Vector3 Position = Vector3.zero;

    /// <summary>
    /// 로테이션
    /// </summary>
    public Vector3 Rotation = new Vector3(-0.4301f, 0, 0);

    /// <summary>
    /// Field of view
    /// </summary>
    public float Fov = 28.3f;

    /// <summary>
    /// 생성자
    /// </summary>
    /// <param name="_presetKey">preset key</param>
    /// <param name="_settingGroup">SettingGroup</param>
    public CameraSetting(PresetEnum _presetKey, SettingGroup _settingGroup)
    {
        this.presetKey = _presetKey;
        this.settingGroup = _settingGroup;
    }

    /// <summary>
    /// 생성자
    /// </summary>
    /// <param name="cs">카메라 세팅 데이터</param>
    public CameraSetting(CameraSetting cs)
    {
        this.presetKey = cs.presetKey;
        this.settingGroup = cs.settingGroup;
        this.Position = cs.Position;
        this.Rotation = cs.Rotation;
        this.Fov = cs.Fov;
    }

    /// <summary>
    /// Runs on every tween step, so shaders see the field of view while it is animating.
    /// </summary>
    void Update_GlobalCamFov()
    {
        Shader.SetGlobalFloat("_GlobalCamFov", MainSystem.ui.main.Model.camera.fieldOfView);
    }

    public void Apply(float _duration)
    {
        // With no model or no preset, nothing is changed.
        if (MainSystem.ui.main.Model == null)
            return;

        Preset preset = MainSystem.ui.main.Model.preset;
        if (preset == null) return;

        // camera root position.
        Transform cameraRoot = MainSystem.ui.main.Model.cameraRoot;

        if (cameraRoot != null)
        {
            Vector3 pos = Position;
            // Offsets from the aspect-ratio curves are added to a copy. If X evaluates to 0.2 and
            // Position.x is 1, the root moves to 1.2 while Position stays 1.
            pos.x += preset.ScreenRatioToCamPosX.Evaluate(MainSystem.ui.main.Model.aspectRatio);
            pos.z += preset.ScreenRatioToCamPosZ.Evaluate(MainSystem.ui.main.Model.aspectRatio);

            // When the root is already at the target, any tween that is running is left alone.
            if (cameraRoot.localPosition != pos)
            {
                // A duration of 0.01 s or less applies at once. Either way DOKill first stops an
                // earlier tween so it does not drive the same transform.
                if (_duration > 0.01f)
                {
                    cameraRoot.DOKill();
                    cameraRoot.DOLocalMove(pos, _duration).SetEase(MainSystem.ui.main.Model.MoveEaseType);
                }
                else
                {
                    // camera_root.
                    cameraRoot.DOKill();
                    cameraRoot.localPosition = pos;
                }
            }
        }


        // camera rotation.
        Transform trRot = MainSystem.ui.main.Model.camera.transform;

        // Unity's Quaternion equality is approximate, so very small differences count as already
        // in place.
        if (trRot != null && trRot.localRotation != Quaternion.Euler(Rotation))
        {
            if (_duration > 0.01f)
            {
                trRot.DOKill();
                trRot.DOLocalRotate(Rotation, _duration).SetEase(MainSystem.ui.main.Model.MoveEaseType);
            }
            else
            {
                trRot.DOKill();
                trRot.localRotation = Quaternion.Euler(Rotation);
            }
        }


        // camera field of view.
        Camera cameraFov = MainSystem.ui.main.Model.camera;

        if (cameraFov != null && cameraFov.fieldOfView != Fov)
        {
            if (_duration > 0.01f)
            {
                cameraFov.DOKill();
                cameraFov.DOFieldOfView(Fov, _duration).SetEase(MainSystem.ui.main.Model.MoveEaseType).OnUpdate(Update_GlobalCamFov);
            }
            else
            {
                // The instant path sets the shader global here, since no OnUpdate callback runs
                // for it.
                cameraFov.DOKill();
                cameraFov.fieldOfView = Fov;
                Shader.SetGlobalFloat("_GlobalCamFov", Fov);
            }
        }
    }
}
