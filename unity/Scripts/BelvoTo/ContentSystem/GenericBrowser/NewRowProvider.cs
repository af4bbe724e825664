using System.Collections.Generic;
using BelvoTo.InternalBackend;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// A break in a browser frame's rows: one tile of the new-row prefab, so the providers after
    /// it start on a row of their own. It is not content and is never searched away.
    /// </summary>
    public class NewRowProvider : IEntryProvider
    {
        private class NewRowEntry : BaseDataEntry
        {
            public override bool CountsAsContent => false;
        }

        private readonly RectTransform _prefab;
        private readonly List<BaseDataEntry> _entries = new List<BaseDataEntry> { new NewRowEntry() };

        public NewRowProvider(RectTransform prefab)
        {
            _prefab = prefab;
        }

        public RectTransform GetPrefab() => _prefab;

        public List<BaseDataEntry> GetEntries(ref string errorMessage) => _entries;

        public void SetSortMode(ThumbnailSortMode sortMode, bool smallestFirst)
        {
        }

        public void ShowEntry(BaseDataEntry entry, RectTransform tile, bool newTile, string[] searchWords, BrowserFrameState state,
            out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile)
        {
            placeholderThumbnail = null;
            thumbnailHoldingFile = null;
        }

        public bool ContentIsReady() => true;

        public bool IsRealContentProvider() => false;
    }
}
