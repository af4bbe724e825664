using System.Collections.Generic;

namespace Synergy.StateManager
{
    /// <summary>
    /// A bool state that is true while any of its keys holds a lock: several parts of the app can
    /// interrupt the same thing (guidance audio) and it resumes only when the last one lets go.
    /// </summary>
    public class AggregatedLockedStateField : StateField<bool>
    {
        private readonly HashSet<object> _lockedKeys = new HashSet<object>();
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

        public void LockForKey(object key)
        {
            _lockedKeys.Add(key);
            Set(_lockedKeys.Count > 0);
        }

        public void SetLockedForKey(object key, bool locked)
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

        public void UnlockForKey(object key)
        {
            _lockedKeys.Remove(key);
            Set(_lockedKeys.Count > 0);
        }
    }
}
