using System.Collections.Generic;
using System.Threading.Tasks;

namespace Pelberia.Editor.ViewModel.Services.TempEditAutoSaving
{
    /// <summary>
    /// Buffers a user's response to the batched unsaved-Edit prompt so each subordinate
    /// workspace item doesn't re-prompt. Assumes a single-thread UI dispatcher — no synchronization.
    /// </summary>
    public interface ITempEditBatchCloseConfirmation
    {
        /// <summary>
        /// Returns true to proceed with close, false to cancel.
        /// No-op if no dirty registry entry matches any of <paramref name="candidateEditIds"/>.
        /// </summary>
        Task<bool> ConfirmDirtyEditsIfNeeded(IEnumerable<string> candidateEditIds);

        /// <summary>
        /// Restart batch state. Call after close-all operation finishes.
        /// </summary>
        void Clear();
    }
}
