/*
 * Serializable hit data for one skill: its id, hit sound, hit effect path, effect node and
 * hit-shader flag. It lazily builds EffectData and SoundData wrappers named after the entry. The
 * wrappers are NonSerialized caches made on first access.
 */
using System;
using UnityEngine;

[Serializable]
public class SkillData : EventData, System.ICloneable
{
  public int skillId;
  public bool hitShader = true;
  public AudioClip hitSfx;
  public string hitEffectNode;
  public FxPathObject pathHitEffect;
  [NonSerialized]
  private GameObject cachedHitEffect;
  [NonSerialized]
  private EffectData _effect;
  [NonSerialized]
  private SoundData _sound;

  public EffectData Effect
  {
    get
    {
      // Built only once, so a later change to pathHitEffect does not reach an Effect already
      // created.
      if (this._effect == null)
      {
        this._effect = new EffectData();
        this._effect.name = this.name + "_eff";
        this._effect.pathHitEffect = this.pathHitEffect;
        this._effect.target = eEffectTarget.Own;
      }
      return this._effect;
    }
  }

  public SoundData Sound
  {
    get
    {
      if (this._sound == null)
      {
        this._sound = new SoundData();
        this._sound.name = this.name + "_sfx";
        this._sound.clip = this.hitSfx;
      }
      return this._sound;
    }
  }

  /// <summary>
  /// Copies only the serialized fields. The clone builds its own Effect and Sound wrappers, and
  /// cachedHitEffect is not carried over.
  /// </summary>
  public object Clone()
  {
    return (object) new SkillData()
    {
      name = this.name,
      skillId = this.skillId,
      hitSfx = this.hitSfx,
      pathHitEffect = this.pathHitEffect,
      hitEffectNode = this.hitEffectNode,
      hitShader = this.hitShader
    };
  }
}
