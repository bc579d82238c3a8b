/*
 * Shows an NGUI sprite and can attach a particle effect prefab from FX/UiFx, scaled to the
 * sprite's size and drawn just above it. Set changes the sprite name, then SetEffect replaces any
 * previous effect. The new effect is loaded, parented, has its particles collected and is scaled,
 * and ScaleAsync then rescales it each frame for about one second. LateUpdate copies the sprite
 * draw call's render queue plus one, and its sorting order, onto every collected particle
 * renderer. The sprite must be assigned before Set, since offsetRatio and Util.SetSpriteName both
 * use it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PackImgSetting : MonoBehaviour
{
    [SerializeField]
    private UISprite sprite;

    [SerializeField]
    [HideInInspector]
    private GameObject effectObj;

    private string savedEffectName;

    private List<ParticleSystem> ps;

    /// <summary>
    /// Sprite width divided by 227, so a 454-wide sprite gives 2 and doubles the effect scale; it
    /// stays 1 until a sprite is measured.
    /// </summary>
    private float offsetRatio = 1f;

    private void Awake()
    {
        // Only an inspector-assigned sprite is measured here; otherwise SetSprite must run first,
        // because CaclOffsetRatio reads sprite.width.
        if (null != (Object)sprite)
        {
            CaclOffsetRatio();
        }
    }

    public void SetSprite(UISprite _sprite)
    {
        sprite = _sprite;
        CaclOffsetRatio();
    }

    private void CaclOffsetRatio()
    {
        offsetRatio = (float)sprite.width / 227f;
    }

    public void Set(string _spriteName, string _effectName = "")
    {
        Util.SetSpriteName(sprite, _spriteName);
        SetEffect(_effectName);
    }

    private void SetEffect(string _effectName)
    {
        // Repeating the current effect name keeps the live instance; if loading failed, the same
        // name is not retried.
        if (string.Equals(_effectName, savedEffectName))
        {
            return;
        }
        savedEffectName = _effectName;

        // The old effect is always removed, so an empty name clears the effect.
        if ((Object)null != (Object)effectObj)
        {
            effectObj.SetActive(false);
            Object.Destroy(effectObj);
            effectObj = null;
        }

        if (!string.IsNullOrEmpty(_effectName))
        {
            GameObject go = (ResourceManager.Load(string.Format("FX/UiFx/{0}.prefab", _effectName), false));
            if (null != go)
            {
                effectObj = ResourceManager.Instantiate(go);
                // Kept inactive while it is parented and scaled, then shown at the end.
                NGUITools.SetActiveSelf(effectObj, false);

                // 정상적인 Scale 재계산을 위해 Parent 설정 후 Scaling
                effectObj.SetParent(transform);
                // 파티클 추출
                CollectParticleSystem(effectObj);
                // 이펙트 리스케일
                ScalingEffectSize(effectObj);

                NGUITools.SetActiveSelf(effectObj, true);

                // 혹시 몰라서 UI export 길이까지 도는 동안은 계속 리스케일
                StopAllCoroutines();
                StartCoroutine(ScaleAsync());
            }
        }
    }

    private void CollectParticleSystem(GameObject effectObj)
    {
        // 이미 register 된 경우 초기화
        if (null == ps)
        {
            ps = new List<ParticleSystem>();
        }
        else
        {
            ps.Clear();
        }

        // Inactive children are included, so particles under disabled objects are still scaled and
        // sorted.
        ParticleSystem[] particles = effectObj.GetComponentsInChildren<ParticleSystem>(true);
        for (int i = 0; i < particles.Length; i++)
        {
            ps.Add(particles[i]);
        }
    }

    private void ScalingEffectSize(GameObject effectObj)
    {
        var root = GetComponentInParent<UIRoot>();
        var ratio = 1.0f;
        if (null != root)
        {
            // Under a UIRoot, world scale is measured against 0.0025; lossyScale.x 0.005 with
            // offsetRatio 2 gives 0.005/0.0025*2 = 4.
            ratio = transform.lossyScale.x / 0.0025f * offsetRatio;
        }
        else
        {
            ratio = offsetRatio;
        }

        var vecScale = new Vector3(ratio, ratio, ratio);

        for (int i = 0; i < ps.Count; i++)
        {
            var trans = ps[i].transform;
            trans.localScale = vecScale;

            for (int j = 0; j < trans.childCount; j++)
            {
                var child = trans.GetChild(j);
                // A child named _origin holds the particle's base offset; moving the particle to
                // that offset times ratio keeps its position proportional to its size.
                if (string.Equals(child.name, "_origin"))
                {
                    trans.localPosition = child.localPosition * ratio;
                    break;
                }
            }
        }
    }

    private void LateUpdate()
    {
        // Runs each frame but does nothing until an effect, its particles and the sprite's draw
        // call all exist.
        if (null == ps || ps.Count <= 0) return;
        if (null == sprite) return;
        if (null == sprite.drawCall) return;
        if (null == effectObj) return;

        for (int i = 0; i < ps.Count; i++)
        {
            Renderer ren = ps[i].transform.GetComponent<Renderer>();
            if (null != ren)
            {
                ren.material.renderQueue = sprite.drawCall.renderQueue + 1;
                ren.sortingOrder = sprite.drawCall.sortingOrder;
            }
        }
    }

    private IEnumerator ScaleAsync()
    {
        var _t = 0f;
        // Ends early when the effect is destroyed or replaced; unscaled time keeps the one-second
        // limit counting even when timeScale is 0.
        while (effectObj != null)
        {
            ScalingEffectSize(effectObj);
            //1초 동안 스케일링 시도
            if (_t >= 1f)
                break;
            yield return null;
            _t += Time.unscaledDeltaTime;
        }
    }

    public void MakePixelPerfectBasedOnHeight()
    {
        // Free aspect lets MakePixelPerfect take the native size; restoring the height under
        // BasedOnHeight then sets the width from the native aspect, e.g. 100x50 native at height
        // 80 gives width 160.
        if (!string.IsNullOrEmpty(sprite.spriteName))
        {
            var height = sprite.height;
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            sprite.MakePixelPerfect();
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnHeight;
            sprite.height = height;
        }
    }

    public void MakePixelPerfectBasedOnWidth()
    {
        if (!string.IsNullOrEmpty(sprite.spriteName))
        {
            var width = sprite.width;
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.Free;
            sprite.MakePixelPerfect();
            sprite.keepAspectRatio = UIWidget.AspectRatioSource.BasedOnWidth;
            sprite.width = width;
        }
    }

    public void SetAtlas(UIAtlas _atlas)
    {
        sprite.atlas = _atlas;
    }
}
