// Stand-in for PlayMaker (HutongGames.PlayMaker): the base of every action a state runs, and the action that caches a
// component of its target.
using UnityEngine;

namespace HutongGames.PlayMaker
{
    public abstract class FsmStateAction
    {
        public Fsm Fsm { get; private set; }
        public GameObject Owner => Fsm?.GameObject;
        public bool Finished { get; private set; }

        internal void Init(Fsm fsm)
        {
            Fsm = fsm;
            Finished = false;
        }

        public virtual void Reset() { }
        public virtual void OnEnter() { }
        public virtual void OnUpdate() { }
        public virtual void OnExit() { }

        public void Finish() => Finished = true;

        public void Log(string text) => Debug.Log((Fsm?.Name ?? "FSM") + " : " + text);
    }
}

namespace HutongGames.PlayMaker.Actions
{
    public abstract class ComponentAction<T> : FsmStateAction where T : Component
    {
        private GameObject cachedGameObject;
        private T cachedComponent;

        protected Rigidbody rigidbody => cachedComponent as Rigidbody;
        protected Rigidbody2D rigidbody2d => cachedComponent as Rigidbody2D;

        /// <summary>Looks up the component again only when the target changes; false when the target has none.</summary>
        protected bool UpdateCache(GameObject go)
        {
            if (go == null) return false;
            if (cachedComponent == null || cachedGameObject != go)
            {
                cachedComponent = go.GetComponent<T>();
                cachedGameObject = go;
            }
            return cachedComponent != null;
        }
    }
}
