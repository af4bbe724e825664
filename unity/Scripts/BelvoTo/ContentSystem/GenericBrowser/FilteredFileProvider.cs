using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.InternalBackend;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// Shows the part of another file provider's entries that a filter keeps (e.g. one category),
    /// with that provider's tiles; the browser hands it the entries with FilterEntries.
    /// </summary>
    public class FilteredFileProvider<TData, TDisplay> : GenericEntryProvider<TData, TDisplay>
        where TData : GenericFileEntry, new()
        where TDisplay : Component
    {
        private readonly GenericFileProvider<TData, TDisplay> _source;
        private readonly Func<TData, bool> _filter;
        private List<TData> _entries = new List<TData>();

        public FilteredFileProvider(GenericFileProvider<TData, TDisplay> source, Func<TData, bool> filter)
        {
            _source = source;
            _filter = filter;
        }

        /// <summary>Keeps the entries of the source's kind that the filter lets through.</summary>
        public void FilterEntries(List<BaseDataEntry> entries)
        {
            _entries = entries.OfType<TData>().Where(_filter).ToList();
        }

        public override RectTransform GetPrefab() => _source.GetPrefab();

        public override bool ContentIsReady() => _source.ContentIsReady();

        public override bool IsRealContentProvider() => _source.IsRealContentProvider();

        protected override List<TData> GetTypedEntries(ref string errorMessage) => _entries;

        protected override void MakeEntryReadyForDisplay(TData entry, TDisplay display, string[] searchWords,
            out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile, BrowserFrameState state)
        {
            _source.ShowTypedEntry(entry, display, true, searchWords, state, out placeholderThumbnail, out thumbnailHoldingFile);
        }

        protected override void UpdateEntryDisplay(TData entry, TDisplay display, string[] searchWords, BrowserFrameState state)
        {
            _source.ShowTypedEntry(entry, display, false, searchWords, state, out _, out _);
        }
    }
}
