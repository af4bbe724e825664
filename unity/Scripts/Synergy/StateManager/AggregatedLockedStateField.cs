using System.Collections.Generic;

namespace Synergy.StateManager
{
    /// <summary>
    /// A bool state that is true while any of its keys holds a lock: several parts of the app can
    /// interrupt the same thing (guidance audio) and it resumes only when the last one lets go.
    /// </summary>
    public class AggregatedLockedStateField : StateField<bool>
    {
        private readonly HashSet<string> _lockedKeys = new HashSet<string>();
        private int _keyCounter;

        public AggregatedLockedStateField() : base(false)
        {
        }

        /// <summary>
        /// A new key, unlocked until LockForKey.
        /// </summary>
        public string CreateKey()
        {
            return "lock" + (++_keyCounter);
        }

        public void LockForKey(string key)
        {
            _lockedKeys.Add(key);
            Set(_lockedKeys.Count > 0);
        }

        public void SetLockedForKey(string key, bool locked)
        {
            if (locked)
            {
                LockForKey(key);
            }
            else
            {
                UnlockForKey(key);
            }
        }

        public void UnlockForKey(string key)
        {
            _lockedKeys.Remove(key);
            Set(_lockedKeys.Count > 0);
        }
    }
}
