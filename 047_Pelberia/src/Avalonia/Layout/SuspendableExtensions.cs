/*
 * Gives any layout manager a suspendable form: it casts to ISuspendableLayoutManager, or falls
 * back to one shared no-op instance. That instance never reports suspension, so callers can
 * suspend and resume without type checks.
 */
namespace Avalonia.Layout
{
    public static class SuspendableExtensions
    {
        public static ISuspendableLayoutManager AsSuspendable(this ILayoutManager m) =>
            m as ISuspendableLayoutManager ?? Dummy;

        private static readonly ISuspendableLayoutManager Dummy = new DummySuspendable();

        private class DummySuspendable : ISuspendableLayoutManager
        {
            public bool IsLayoutSuspended => false;

            public void ResumeLayout()
            {
            }

            public void SuspendLayout()
            {
            }
        }
    }
}
