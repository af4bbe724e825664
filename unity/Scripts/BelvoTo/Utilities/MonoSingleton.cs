using UnityEngine;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// A script of which the scenes hold one: Instance finds it (or makes it on a game object of
    /// its own when none is there), SafeInstance only finds it, so teardown code never makes one.
    /// </summary>
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;
        private static bool _quitting;

        static MonoSingleton()
        {
            Application.quitting += () => _quitting = true;
        }

        public static T Instance
        {
            get
            {
                var instance = SafeInstance;
                if (instance == null && !_quitting)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    _instance = instance;
                }
                return instance;
            }
        }

        /// <summary>
        /// The scene's instance, or null when there is none (or it is destroyed).
        /// </summary>
        public static T SafeInstance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>(true);
                }
                return _instance;
            }
        }

        public virtual void OnDestroy()
        {
            if (_instance == this)
            {
                _instance = null;
            }
        }
    }
}
