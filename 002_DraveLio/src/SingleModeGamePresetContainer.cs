/*
 * Holds the colours, background-music resource paths and shader pairs used by single-mode games as
 * a ScriptableObject asset. The music properties keep only paths and turn them into clips through
 * ResourceManager.Load whenever they are read. GetOutlineShader and GetOriginalShader search the
 * same CharSelectionShaders array in opposite directions. Both return null when no pair matches.
 */
using System;
using UnityEngine;

public class SingleModeGamePresetContainer : ScriptableObject
{
  [Header("..........Side Score Label Color")]
  public Color PlayerSideScoreLabel;
  public Color EnemySideScoreLabel;

  [Header("..........Team Color")]
  public Color GetMyTeamColor;
  public Color GetAllianceTeamColor;
  public Color GetEnemyTeamColor;
  public OutlineShaders[] CharSelectionShaders;

  [Header("..........BGM")]
  public string extraStartBgmPath;
  public string extraEndBgmPath;
  public string suddenDeathBgmPath;
  public string resultWinBgmPath;
  public string resultLoseBgmPath;

  /// <summary>
  /// There is no cached clip field. Every read of this or the other music getters makes a new
  /// ResourceManager.Load call with the stored path.
  /// </summary>
  public AudioClip extraStartBgm => ResourceManager.Load<AudioClip>(this.extraStartBgmPath, true);

  public AudioClip extraEndBgm => ResourceManager.Load<AudioClip>(this.extraEndBgmPath, true);

  public AudioClip suddenDeathBgm
  {
    get => ResourceManager.Load<AudioClip>(this.suddenDeathBgmPath, true);
  }

  public AudioClip resultWinBgm => ResourceManager.Load<AudioClip>(this.resultWinBgmPath, true);

  public AudioClip resultLoseBgm => ResourceManager.Load<AudioClip>(this.resultLoseBgmPath, true);

  /// <summary>
  /// Pairs are matched by shader name with an ordinal, case-sensitive comparison, not by reference.
  /// The first matching entry wins.
  /// </summary>
  public Shader GetOutlineShader(Shader shader)
  {
    for (int index = 0; index < this.CharSelectionShaders.Length; ++index)
    {
      if (string.Equals(this.CharSelectionShaders[index].oriShader.name, shader.name, StringComparison.Ordinal))
        return this.CharSelectionShaders[index].outlineShader;
    }
    return (Shader) null;
  }

  /// <summary>
  /// Reverse of GetOutlineShader: it matches the outline shader's name and returns the paired
  /// original shader, or null.
  /// </summary>
  public Shader GetOriginalShader(Shader shader)
  {
    for (int index = 0; index < this.CharSelectionShaders.Length; ++index)
    {
      if (string.Equals(this.CharSelectionShaders[index].outlineShader.name, shader.name, StringComparison.Ordinal))
        return this.CharSelectionShaders[index].oriShader;
    }
    return (Shader) null;
  }

  [Header("..........Minimap Color")]
  public Color MinimapLeader = Color.green;
  public Color MinimapDecoy = Color.blue;
  public Color MinimapSquadMy = Color.green;
  public Color MinimapSquadAlliance = new Color(0.0f, 0.67f, 1f, 1f);
  public Color MinimapEnemy = Color.red;

  [Header("..........Char Event")]
  public Color CharHitEventColor = new Color(0.3f, 0.0f, 0.0f, 1f);

  [Header("..........Char Selection")]
  public Color CharSelectionColor = new Color(1f, 0.0f, 0.0f, 1f);
  public float CharSelectionWidth = 0.04f;
}
