using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// One instance of T per app: Instance finds the scene's T, or makes one on a new GameObject when the scene
    /// has none; SafeInstance only finds, so teardown code can ask without bringing a manager back to life.
    /// </summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static bool _applicationIsQuitting;

        public static T Instance
        {
            get
            {
                if (_instance != null) return _instance;
                _instance = FindObjectOfType<T>(true);
                if (_instance == null && !_applicationIsQuitting)
                {
                    _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return _instance;
            }
        }

        /// <summary>The instance if one exists; null once the app quits or when none was made.</summary>
        public static T SafeInstance
        {
            get
            {
                if (_applicationIsQuitting) return null;
                if (_instance == null) _instance = FindObjectOfType<T>(true);
                return _instance;
            }
        }

        protected virtual void OnApplicationQuit()
        {
            _applicationIsQuitting = true;
        }

        public virtual void OnDestroy()
        {
            if (_instance == this) _instance = null;
        }
    }
}
