/*
 * Drives one tier icon in a horizontal scroll. Each frame it scales the icon and switches its
 * effect on or off from how far its world x position is from zero, and it forwards clicks through
 * onClick. Start spawns the effect under the effect root and registers it for particle render
 * ordering. ToggleComponent switches the collider and drag-scroll views together.
 */
using UnityEngine;

namespace LadderRankingUI
{
    public class TierIconItem : MonoBehaviour
    {
        [SerializeField] private UIDragScrollView[] dragScrollView;
        [SerializeField] private GameObject _tierEffectPrefab;
        [SerializeField] private Transform _tierEffectRoot;
        [SerializeField] private GameObject _tierIconObject;
        public int _tier;

        private UIToggle _effectToggle;
        private BoxCollider2D _boxCollider;
        private float _offset = -1;
        private float _scale = 1f;

        public System.Action onClick;
        /// <summary>
        /// Relies on _effectToggle, which Start assigns; Unity runs Start before the first Update.
        /// </summary>
        void Update()
        {
            // Distance is capped at 1.1, so scale runs from 1.34 at the center down to 0.845. For
            // example, x = 0.4 gives scale 1.16 with the effect on, because 0.4 is below 0.5.
            _offset = Mathf.Min(Mathf.Abs(transform.position.x), 1.1f);
            _scale = 1.34f - _offset * 0.45f;
            _tierIconObject.transform.SetLocalScale(_scale,  _scale);
            _effectToggle.value = _offset < 0.5f;
        }
        void Start()
        {
            var effectObj = GameObject.Instantiate(_tierEffectPrefab, _tierEffectRoot);
            effectObj.transform.localPosition = transform.localPosition;
            _effectToggle = effectObj.GetComponent<UIToggle>();
            _boxCollider = gameObject.GetComponent<BoxCollider2D>();
            
            // Registration only happens when the effect root carries a SetParticleRenderQueue.
            SetParticleRenderQueue actor = _tierEffectRoot.gameObject.GetComponent<SetParticleRenderQueue>();
            if(null != actor)
            {
                actor.AddParticleObject(effectObj);
            }
        }

        public void OnClick()
        {
            onClick?.Invoke();
        }

        public void ToggleComponent(bool tf)
        {
            // The collider may be missing, so it is null-checked; the drag-scroll views are
            // toggled regardless.
            if(null != _boxCollider)
            {
                _boxCollider.enabled = tf;
            }

            for(int i = 0; i < dragScrollView.Length; ++i)
            {
                dragScrollView[i].enabled = tf;
            }
        }
    }
}
