using System.Collections.Generic;
using BelvoTo.InternalBackend;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// Ends a row of a browser frame's tiles: one tile of the new-row prefab (as wide as the list),
    /// so the tiles of the providers after it start on a row of their own.
    /// </summary>
    public class NewRowProvider : IEntryProvider
    {
        private class NewRowEntry : BaseDataEntry
        {
            public override bool CountsAsContent => false;
        }

        private readonly RectTransform _prefab;
        private readonly List<BaseDataEntry> _entries;

        public NewRowProvider(RectTransform prefab)
        {
            _prefab = prefab;
            var entry = new NewRowEntry();
            entry.Init(prefab != null ? prefab.sizeDelta : Vector2.zero);
            _entries = new List<BaseDataEntry> { entry };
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
