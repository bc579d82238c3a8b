/*
 * A single layer of a collection picture, drawn by a UITexture. Init stores the layer's position
 * in the parent's space with x divided by value. UpdateLayer, called each frame by the owning
 * picture, maps that position through a pivot and multiplies x by value, which stretches the
 * horizontal offset around the pivot. Play calls Clear, then sets the material for the state. For
 * COMPLETE it runs a coroutine that sweeps masked overlays and a line effect across the texture,
 * switches to the finish material and shows an end effect.
 */
using UnityEngine;

namespace CollectionUI
{
    [RequireComponent(typeof(UITexture))]
    public class LayerItem : MonoBehaviour
    {
        [SerializeField]
        float value = 1;
        [SerializeField]
        Material progressMaterial;
        [SerializeField]
        Material complete1Material;
        [SerializeField]
        Material complete2Material;
        [SerializeField]
        Material finishMaterial;

        Vector3 position;
        UITexture mainTarget;
        UITexture complete1Target;
        UITexture complete2Target;
        GameObject completeLineItem;
        GameObject completeEndItem;
        Coroutine playCompleteCoroutine;

        /// <summary>
        /// Init must run before UpdateLayer and Play, because it sets mainTarget and the stored
        /// position.
        /// </summary>
        public void Init(Transform _parent)
        {
            mainTarget = GetComponent<UITexture>();
            position = transform.position;
            position = _parent.InverseTransformPoint(position);
            // Dividing here and multiplying in UpdateLayer undo each other when the pivot's space
            // matches the parent's. For example, value 2 and local x 10 store 5, which maps back
            // to 10.
            position.x /= value;
        }

        /// <summary>
        /// The stored point goes from parent space to world space, into pivot space where x is
        /// scaled, and back to world space. So layers with a larger value spread further from the
        /// pivot.
        /// </summary>
        public void UpdateLayer(Transform _parent, Transform _pivot)
        {
            var tmpPos = position;

            tmpPos = _parent.TransformPoint(tmpPos);
            tmpPos = _pivot.InverseTransformPoint(tmpPos);
            tmpPos.x *= value;
            tmpPos = _pivot.TransformPoint(tmpPos);
            transform.position = tmpPos;
        }

        /// <summary>
        /// Clear stops the running animation and destroys its clones and effects, but leaves
        /// mainTarget's material as it is.
        /// </summary>
        void Clear()
        {
            if (playCompleteCoroutine != null)
                StopCoroutine(playCompleteCoroutine);

            if (complete1Target != null)
                Destroy(complete1Target.gameObject);

            if (complete2Target != null)
                Destroy(complete2Target.gameObject);

            if (completeLineItem != null)
                Destroy(completeLineItem);

            if (completeEndItem != null)
                Destroy(completeEndItem);
        }

        /// <summary>
        /// The clone is a child with the same name, layer and size, placed at the local origin, so
        /// an overlay sits exactly on top of the main texture.
        /// </summary>
        UITexture CloneMainTarget()
        {
            var target = new GameObject()
            {
                name = gameObject.name,
                layer = gameObject.layer,
                transform =
                {
                    parent = transform,
                    localPosition = Vector3.zero,
                    localScale = Vector3.one,
                },
            }.AddComponent<UITexture>();

            target.width = mainTarget.width;
            target.height = mainTarget.height;

            return target;
        }

        public void Play(LayerStateEnum _state)
        {
            Clear();

            switch (_state)
            {
                case LayerStateEnum.PROGRESS: mainTarget.material = progressMaterial; break;
                case LayerStateEnum.COMPLETE: playCompleteCoroutine = StartCoroutine(PlayCompleteAsync()); break;
                case LayerStateEnum.FINISH: mainTarget.material = finishMaterial; break;
            }
        }

        Vector3 GetScale()
        {
            // The effects are scaled by the texture size relative to fixed 217 by 307 values. For
            // example, a 434 by 307 texture gives a scale of (2, 1).
            return new Vector3(mainTarget.width / 217.0f, mainTarget.height / 307.0f);
        }

        System.Collections.IEnumerator PlayCompleteAsync()
        {
            complete1Target = CloneMainTarget();
            complete2Target = CloneMainTarget();

            mainTarget.material = progressMaterial;

            // The materials are copied so that changing the mask offset affects only this layer's
            // clones and not the shared assets.
            if (complete1Material != null)
                complete1Target.material = new Material(complete1Material);

            if (complete2Material != null)
                complete2Target.material = new Material(complete2Material);

            // The overlays are drawn above the main texture at depths +1 and +2.
            complete1Target.depth = mainTarget.depth + 1;
            complete2Target.depth = mainTarget.depth + 2;

            var resource = MainSystem.ui.Get<Collection>().GetCollectionResource();
            var pointList = mainTarget.worldCorners;
            var position = (pointList[0] + pointList[2]) * 0.5f;
            var scale = GetScale();
            var nameId = Shader.PropertyToID("_MaskTex");

            completeLineItem = ResourceManager.Instantiate(resource.completeLineEffect);
            completeLineItem.transform.parent = transform;
            completeLineItem.transform.localScale = scale;

            // Progress x runs from 0 upward as t over completeLineTime. The curve gives the mask
            // offset, and the line moves between the y of corner 0 and the y of corner 2. The
            // break comes after positioning, so the frame where x reaches 1 is still drawn. For
            // example, with a time of 0.5, t 0.25 puts the line halfway.
            for (var t = 0.0f; ; t += Time.deltaTime)
            {
                var x = t / resource.completeLineTime;
                var y = resource.completeMaterialCurve.Evaluate(x);

                if (complete1Target.material != null)
                {
                    complete1Target.material.SetTextureOffset(nameId, new Vector2(0, y));
                }

                if (complete2Target.material != null)
                {
                    complete2Target.material.SetTextureOffset(nameId, new Vector2(0, y));
                }

                if (mainTarget.panel != null)
                {
                    // The panel is refreshed so the new texture offsets are redrawn.
                    mainTarget.panel.Refresh();
                }

                position.y = Mathf.Lerp(pointList[0].y, pointList[2].y, x);
                completeLineItem.transform.position = position;

                if (x >= 1.0f)
                    break;

                yield return null;
            }

            complete1Target.gameObject.SetActive(false);
            complete2Target.gameObject.SetActive(false);
            completeLineItem.SetActive(false);

            mainTarget.material = finishMaterial;

            completeEndItem = ResourceManager.Instantiate(resource.completeEndEffect);
            completeEndItem.transform.parent = transform;
            completeEndItem.transform.localScale = scale;
            completeEndItem.transform.position = (pointList[0] + pointList[2]) * 0.5f;

            // After completeEndTime, Clear destroys the clones and effects, and the layer keeps
            // the finish material.
            yield return new WaitForSeconds(resource.completeEndTime);

            Clear();
        }
    }
}
