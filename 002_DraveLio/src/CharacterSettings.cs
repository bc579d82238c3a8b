/*
 * Stores and applies poses for the lobby model. CharacterSetting holds a local position, rotation
 * and scale for one preset and group pair, and applies it at once or as a DOTween tween.
 * CharacterSettings keeps lists of camera and character settings. Its Apply picks the entries
 * matching the model's current preset and group and applies both, with an extra rule on when the
 * camera is moved.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

[System.Serializable]
public class CharacterSetting
{
    public PresetEnum presetKey;
    public SettingGroup settingGroup;
    public Transform targetTransform;
    public Transform lightsTransform;

    public Vector3 Position = Vector3.zero;
    public Vector3 Rotation = Vector3.zero;
    public Vector3 Scale = Vector3.one;

    public CharacterSetting(PresetEnum _presetKey, SettingGroup _settingGroup)
        : base()
    {
        presetKey = _presetKey;
        settingGroup = _settingGroup;
    }

    /// <summary>
    /// The pose vectors are copied as values. A null transform argument falls back to the source's
    /// transform.
    /// </summary>
    public CharacterSetting(CharacterSetting cs, Transform _targetTransform = null, Transform _lightsTransform = null)
    {
        this.presetKey = cs.presetKey;
        this.settingGroup = cs.settingGroup;
        this.Position = cs.Position;
        this.Rotation = cs.Rotation;
        this.Scale = cs.Scale;
        this.targetTransform = _targetTransform == null ? cs.targetTransform : _targetTransform;
        this.lightsTransform = _lightsTransform == null ? cs.lightsTransform : _lightsTransform;
    }

    /// <summary>
    /// Do Tweening.
    /// </summary>
    /// <param name="_duration"> 0.0f: No Tweening. </param>
    public void Apply(float _duration)
    {
        if (targetTransform == null) return;

        // Durations of 0.01 or less, e.g. 0.005, apply the pose immediately instead of tweening.
        if (_duration > 0.01f)
        {
            // Running tweens on the target are killed first, so a new Apply replaces an unfinished
            // one rather than stacking with it. Only the components that differ from the pose are
            // tweened.
            targetTransform.DOKill();
            if (targetTransform.localPosition != Position)
            {
                targetTransform.DOLocalMove(Position, _duration).SetEase(MainSystem.ui.main.Model.MoveEaseType);
                // The lights follow the target's position only, not its rotation or scale.
                if (lightsTransform != null)
                    lightsTransform.DOLocalMove(Position, _duration).SetEase(MainSystem.ui.main.Model.MoveEaseType);
            }

            if (targetTransform.localRotation != Quaternion.Euler(Rotation))
                targetTransform.DOLocalRotate(Rotation, _duration).SetEase(MainSystem.ui.main.Model.MoveEaseType);

            if (targetTransform.localScale != Scale)
                targetTransform.DOScale(Scale, _duration).SetEase(MainSystem.ui.main.Model.MoveEaseType);
        }
        else
        {
            targetTransform.DOKill();
            targetTransform.localPosition = Position;
            if (lightsTransform != null)
            {
                lightsTransform.DOKill();
                lightsTransform.localPosition = Position;
            }
            targetTransform.localRotation = Quaternion.Euler(Rotation);
            targetTransform.localScale = Scale;
        }
    }
}

[System.Serializable]
public class CharacterSettings : MonoBehaviour
{
    public List<CameraSetting> CamSettings = null;
    public List<CharacterSetting> CharSettings = null;

    public CameraSetting Find_CameraSetting(PresetEnum _presetKey, SettingGroup _settingGroup)
    {
        // Returns the first entry matching both preset and group, or null when the list is missing
        // or nothing matches.
        if (CamSettings == null) return null;
        for (int i = 0; i < CamSettings.Count; ++i)
        {
            if (CamSettings[i].presetKey == _presetKey && CamSettings[i].settingGroup == _settingGroup)
            {
                return CamSettings[i];
            }
        }
        return null;
    }

    public CharacterSetting Find_CharSettings(PresetEnum _presetKey, SettingGroup _settingGroup)
    {
        if (CharSettings == null) return null;
        for (int i = 0; i < CharSettings.Count; ++i)
        {
            if (CharSettings[i].presetKey == _presetKey && CharSettings[i].settingGroup == _settingGroup)
            {
                return CharSettings[i];
            }
        }
        return null;
    }

    /// <param name="_duration"> 0.0f: No Tweening. </param>
    public void Apply(float _duration)
    {
        int leaderId = 0;
        int uniqueId = 0;
        MainSystem.user.GetLeaderAndUniqueCardIdForLobby(out leaderId, out uniqueId);

        // 카메라 데이터
        PresetEnum presetKey = MainSystem.ui.main.Model.preset.Key;
        // A model with a unique card id above zero uses the Unique group, otherwise the Normal
        // group.
        SettingGroup settingGroup = MainSystem.ui.main.Model.uniqueCardId > 0 ? SettingGroup.Unique : SettingGroup.Normal;
        var camSetting = Find_CameraSetting(presetKey, settingGroup);
        if (camSetting != null)
        {
            // The camera is skipped only when the preset is neither SCRATCH_POPUP nor MODEL_VIEW,
            // this object's name contains "uniqueSquad_" in any letter case, and the user has a
            // leader card.
            if (presetKey == PresetEnum.SCRATCH_POPUP || presetKey == PresetEnum.MODEL_VIEW || !this.transform.name.ToUpper().Contains("uniqueSquad_".ToUpper()) ||
                leaderId <= 0)
            {
                camSetting.Apply(_duration);
            }
        }

        // 캐릭터 데이터
        var charSetting = Find_CharSettings(presetKey, settingGroup);
        if (charSetting != null) charSetting.Apply(_duration);
    }
}
