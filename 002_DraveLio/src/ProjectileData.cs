/*
 * Serializable description of one projectile event: its skill, the start and target node names
 * with random and fixed offsets, the FX and hit sound, and the movement curves. Effect and Sound
 * are built lazily from these fields on first access, and Clone produces a new instance.
 */
using UnityEngine;
using System;


[Serializable]
public class ProjectileData : EventData, ICloneable {
	public int skillId;

	//	Node
	public string startNode, targetNode;
	public Vector3 startNodeRandom, startNodeOffset;
	public Vector3 targetNodeRandom, targetNodeOffset;

	//	FX
	public FxPathObject projectileSkinPath;
	public FxPathObject projectileSkin2Path;
	public FxPathObject projectileEffectPath;

	public AudioClip hitSfx;
	public FxPathObject hitEffectPath;
	public FxPathObject destroyEffectPath;
	public FxPathObject explosionEffectPath;
	public FxPathObject blockEffectPath;

	//	Movement
	[Header("Move Data")]
	public float time;
	public bool moveToTarget;
	public AnimationCurve X_Path, Y_Path;
	public AnimationCurve acceleration;
	public AnimationCurve interpolation;

	public bool hitShader = true;
	public bool lookAt = true;
	public bool useCulling = true;

	/// <summary>
	/// NonSerialized, so this is null after loading and Effect rebuilds it. Effect reads name and
	/// hitEffectPath only on that first build, so later changes to them are not picked up.
	/// </summary>
	[NonSerialized]
	EffectData _effect;
	public EffectData Effect {
		get {
			if (_effect == null) {
				_effect = new EffectData();
				_effect.name = name + "_eff";
				_effect.pathHitEffect = hitEffectPath;
				_effect.target = eEffectTarget.Own;
			}
			return _effect;
		}
	}

	[NonSerialized]
	SoundData _sound;
	public SoundData Sound {
		get {
			if (_sound == null) {
				_sound = new SoundData();
				_sound.name = name + "_sfx";
				_sound.clip = hitSfx;
			}
			return _sound;
		}
	}

	/// <summary>
	/// Copies the name, skill id, node, FX, sound and flag fields into a new object whose _effect
	/// and _sound start null, so the clone builds its own Effect and Sound.
	/// </summary>
	public object Clone() {
		return new ProjectileData() {
			name = name,
			skillId = skillId,

			startNode = startNode,
			startNodeRandom = startNodeRandom,
			startNodeOffset = startNodeOffset,

			targetNode = targetNode,
			targetNodeRandom = targetNodeRandom,
			targetNodeOffset = targetNodeOffset,

			projectileSkinPath = projectileSkinPath,
			projectileSkin2Path = projectileSkin2Path,
			projectileEffectPath = projectileEffectPath,

			hitSfx = hitSfx,
			hitEffectPath = hitEffectPath,
			destroyEffectPath = destroyEffectPath,
			explosionEffectPath = explosionEffectPath,
			blockEffectPath = blockEffectPath,
			hitShader = hitShader,
			lookAt = lookAt,
			useCulling = useCulling
		};
	}
}
