using System.Collections.Concurrent;

using Pelberia.Editor.ViewModel.Interfaces;

namespace Pelberia.Editor.ViewModel.Services
{
    /// <summary>
    /// Editor‑session store of the Hightlights <em>condensed view</em> mode, keyed by
    /// <c>editId</c> and independent of <c>CustomerEditState</c>.
    /// </summary>
    public sealed class CondensePlaybackSessionState : ICondensePlaybackSessionState
    {
        /// <summary>
        /// Only enabled edits are stored, and disabling removes the entry, so the map never holds
        /// false values. A missing or empty editId always reads as disabled, and setting one is
        /// ignored.
        /// </summary>
        private readonly ConcurrentDictionary<string, bool> _enabledByEditId = new();

        /// <inheritdoc />
        public bool IsAutoTrimEnabled(string editId)
            => !string.IsNullOrEmpty(editId)
               && _enabledByEditId.TryGetValue(editId, out var enabled) && enabled;

        /// <inheritdoc />
        public void SetAutoTrimEnabled(string editId, bool enabled)
        {
            if (string.IsNullOrEmpty(editId)) return;
            // Concurrent dictionary because it may be read and written from several threads;
            // TryRemove tolerates an edit that was never enabled.
            if (enabled) _enabledByEditId[editId] = true;
            else _ = _enabledByEditId.TryRemove(editId, out _);
        }
    }
}
