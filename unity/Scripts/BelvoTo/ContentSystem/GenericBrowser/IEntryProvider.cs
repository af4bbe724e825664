using System.Collections.Generic;
using BelvoTo.InternalBackend;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// A source of entries for a browser frame: its entries in the order it sorts them, the tile
    /// prefab each is shown with, and the filling of a tile with an entry.
    /// </summary>
    public interface IEntryProvider
    {
        RectTransform GetPrefab();

        /// <summary>The entries to show; errorMessage is set when the provider could not get them.</summary>
        List<BaseDataEntry> GetEntries(ref string errorMessage);

        /// <summary>The order the frame asks for before it takes the entries.</summary>
        void SetSortMode(ThumbnailSortMode sortMode, bool smallestFirst);

        /// <summary>
        /// Fills a tile with an entry: a new tile gets all its values and says which file's
        /// thumbnail it shows (and the picture to show until then); a tile shown before is updated.
        /// </summary>
        void ShowEntry(BaseDataEntry entry, RectTransform tile, bool newTile, string[] searchWords, BrowserFrameState state,
            out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile);

        /// <summary>False while the entries are still being fetched.</summary>
        bool ContentIsReady();

        /// <summary>Whether the entries are the workspace's content (not buttons or headlines).</summary>
        bool IsRealContentProvider();
    }
}
