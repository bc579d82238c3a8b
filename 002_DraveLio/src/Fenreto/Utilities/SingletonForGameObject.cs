using UnityEngine;

namespace Fenreto.Utilities
{
    public class SingletonForGameObject<T> : MonoBehaviour
        where T : SingletonForGameObject<T>
    {
        public static T _instance;
        public static T Instance
        {
            get
            {
                return _instance;
            }

            private set
            {
            }
        }

        public bool destroyOnLoad = false;

        private void Awake()
        {
            if (enabled == false)
            {
                return;
            }

#if UNITY_DEBUG
            bool DEBUG = UnityEngine.Debug.isDebugBuild;
#endif
            {
                if (_instance == null)
                {
                    _instance = this as T;
                    _instance.Initialize();
                    if (!destroyOnLoad)
                    {
                        UnityEngine.Object.DontDestroyOnLoad(_instance);
                    }
                }
            }
        }

        private void OnApplicationQuit()
        {
#if UNITY_DEBUG
            bool DEBUG = UnityEngine.Debug.isDebugBuild;
#endif
            {
                if (_instance != null)
                {
                    _instance.Terminate();
                }
            }
        }

        public virtual void Initialize()
        {
        }

        public virtual void Terminate()
        {
        }
    }
} // namespace Fenreto.Utilities
