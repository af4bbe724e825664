/*
 * The base of the browser's entry providers: it turns the frame's untyped calls into typed ones
 * for one entry class and one tile component. The frame calls SetSortMode, then GetEntries, then
 * ShowEntry for each tile. A subclass supplies GetTypedEntries, which has the sort fields
 * available, and two fill methods, chosen by whether the tile is new.
 */
using System.Collections.Generic;
using System.Linq;
using BelvoTo.InternalBackend;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// A browser frame's entry source of one kind of entry, shown with one kind of tile: the
    /// subclass gives the entries (sorted by the frame's sort mode) and fills the tiles.
    /// </summary>
    public abstract class GenericEntryProvider<TData, TDisplay> : IEntryProvider
        where TData : BaseDataEntry
        where TDisplay : Component
    {
        /// <summary>
        /// Date, with _sortSmallestFirst false, until the frame sets a mode.
        /// </summary>
        protected ThumbnailSortMode _sortMode = ThumbnailSortMode.Date;
        protected bool _sortSmallestFirst;

        public abstract RectTransform GetPrefab();

        protected abstract List<TData> GetTypedEntries(ref string errorMessage);

        protected abstract void MakeEntryReadyForDisplay(TData entry, TDisplay display, string[] searchWords,
            out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile, BrowserFrameState state);

        protected abstract void UpdateEntryDisplay(TData entry, TDisplay display, string[] searchWords, BrowserFrameState state);

        public virtual bool ContentIsReady() => true;

        public virtual bool IsRealContentProvider() => false;

        public List<BaseDataEntry> GetEntries(ref string errorMessage)
        {
            // A null list from the subclass becomes an empty one, so the frame can filter it
            // without a null check.
            return (GetTypedEntries(ref errorMessage) ?? new List<TData>()).Cast<BaseDataEntry>().ToList();
        }

        public void SetSortMode(ThumbnailSortMode sortMode, bool smallestFirst)
        {
            _sortMode = sortMode;
            _sortSmallestFirst = smallestFirst;
        }

        public void ShowEntry(BaseDataEntry entry, RectTransform tile, bool newTile, string[] searchWords, BrowserFrameState state,
            out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile)
        {
            // The cast throws if the entry is not a TData. GetComponent gives null when the tile
            // has no TDisplay, and the fill methods then receive that null.
            ShowTypedEntry((TData)entry, tile.GetComponent<TDisplay>(), newTile, searchWords, state, out placeholderThumbnail, out thumbnailHoldingFile);
        }

        /// <summary>Fills a tile; also for a provider that shows this provider's entries (FilteredFileProvider).</summary>
        internal void ShowTypedEntry(TData entry, TDisplay display, bool newTile, string[] searchWords, BrowserFrameState state,
            out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile)
        {
            // Only new tiles name a placeholder and a thumbnail file. A reused tile is updated and
            // returns nulls, so the frame does not load its thumbnail again.
            if (newTile)
            {
                MakeEntryReadyForDisplay(entry, display, searchWords, out placeholderThumbnail, out thumbnailHoldingFile, state);
            }
            else
            {
                placeholderThumbnail = null;
                thumbnailHoldingFile = null;
                UpdateEntryDisplay(entry, display, searchWords, state);
            }
        }
    }
}
