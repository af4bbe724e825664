using Pelberia.Data;
using Pelberia.Editor.ViewModel.Interfaces;

using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Services
{
    /// <summary>
    /// Editor-session clipboard for the selected <see cref="CustomerClipState"/>s — the backing
    /// store for the Copy / Paste clip commands. See <see cref="IClipRowsClipboard"/>.
    /// </summary>
    public sealed class ClipRowsClipboard : IClipRowsClipboard
    {
        /// <summary>
        /// Starts as an empty array so HasClips and Clips never see null before the first copy.
        /// SetClips snapshots the input with ToArray, so later changes to the source sequence do
        /// not reach the clipboard.
        /// </summary>
        private IReadOnlyList<CustomerClipState> _clips = Array.Empty<CustomerClipState>();

        /// <inheritdoc />
        public bool HasClips => _clips.Count > 0;

        /// <inheritdoc />
        public IReadOnlyList<CustomerClipState> Clips => _clips;

        /// <inheritdoc />
        public void SetClips(IEnumerable<CustomerClipState> clips)
            => _clips = clips.ToArray();
    }
}
