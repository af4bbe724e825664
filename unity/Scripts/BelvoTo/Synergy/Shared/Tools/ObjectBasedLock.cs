using System;
using System.Collections.Generic;

namespace BelvoTo.Synergy.Shared.Tools
{
    /// <summary>A switch that is on while at least one object holds it; listeners hear it turn on and off.</summary>
    public class ObjectBasedLock
    {
        private readonly HashSet<object> _holders = new HashSet<object>();

        public event Action<bool> OnActiveStateChanged;

        public bool active => _holders.Count > 0;

        public void AddLock(object holder)
        {
            bool wasActive = active;
            _holders.Add(holder);
            if (!wasActive && active) OnActiveStateChanged?.Invoke(true);
        }

        public void RemoveLock(object holder)
        {
            bool wasActive = active;
            _holders.Remove(holder);
            if (wasActive && !active) OnActiveStateChanged?.Invoke(false);
        }
    }
}
