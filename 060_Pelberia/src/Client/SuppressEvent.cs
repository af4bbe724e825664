using System;

namespace Pelberia.Client
{
    /// <summary>
    /// Reference-counted suppress flag that can be scoped with a using block.
    /// </summary>
    public class SuppressEvent
    {
        /// <summary>
        /// Counting rather than a bool lets nested scopes overlap: two active scopes need two
        /// disposals before events resume.
        /// </summary>
        private int _count = 0;

        /// <summary>
        /// True when one or more suppressions are active.
        /// </summary>
        public bool IsSuppressed => _count > 0;

        /// <summary>
        /// Increments the suppress counter.
        /// </summary>
        public void Suppress()
        {
            _count++;
        }

        /// <summary>
        /// Decrements the suppress counter.
        /// </summary>
        public void Allow()
        {
            // Calls must pair with Suppress; an extra Allow drives the count negative and the next
            // Suppress then leaves IsSuppressed false.
            _count--;
        }

        /// <summary>
        /// Returns a disposable that suppresses the event for its lifetime.
        /// </summary>
        public IDisposable GetScope()
        {
            return new DisposeHelper(this);
        }

        private class DisposeHelper : IDisposable
        {
            private readonly SuppressEvent _event;

            public DisposeHelper(SuppressEvent @event)
            {
                _event = @event;
                _event.Suppress();
            }

            public void Dispose()
            {
                // Disposing twice decrements twice, so each scope must be disposed exactly once.
                _event.Allow();
            }
        }
    }
}
