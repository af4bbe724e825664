using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.InternalBackend;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// A headline over the provider after it in a browser frame: its title (and an optional icon)
    /// on a tile of the headline prefab. The frame leaves it out while that provider shows
    /// nothing, unless it is to be shown then too.
    /// </summary>
    public class HeadlineProvider : IEntryProvider, IDisposable
    {
        private class HeadlineEntry : BaseDataEntry
        {
            public override bool CountsAsContent => false;
        }

        private readonly string _title;
        private readonly RectTransform _prefab;
        private readonly Sprite _icon;
        private readonly int? _fontSize;
        private List<BaseDataEntry> _entries;

        public bool ShowWithoutEntries { get; }

        public HeadlineProvider(string title, RectTransform prefab, Vector2 size, Sprite icon = null, bool showWithoutEntries = false, int? fontSize = null)
        {
            _title = title;
            _prefab = prefab;
            _icon = icon;
            ShowWithoutEntries = showWithoutEntries;
            _fontSize = fontSize;
            var entry = new HeadlineEntry { SearchString = "" };
            entry.Init(size);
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
            var text = tile.GetComponentInChildren<TMP_Text>(true);
            if (text != null)
            {
                text.text = _title;
                if (_fontSize.HasValue)
                {
                    text.fontSize = _fontSize.Value;
                }
            }
            // The icon is an image below the tile (the tile's own image is its background).
            var image = tile.GetComponentsInChildren<Image>(true).FirstOrDefault(i => i.transform != tile);
            if (image != null)
            {
                image.sprite = _icon;
                image.gameObject.SetActive(_icon != null);
            }
        }

        public bool ContentIsReady() => true;

        public bool IsRealContentProvider() => false;

        /// <summary>The headline has no entry any more, so a frame that still holds it shows nothing.</summary>
        public void Dispose()
        {
            _entries = new List<BaseDataEntry>();
        }
    }
}
