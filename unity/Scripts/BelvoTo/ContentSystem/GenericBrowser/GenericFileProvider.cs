using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.InternalBackend;
using Synergy.SynergyAppState;
using UnityEngine;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// An entry source of workspace files: the files a request gives (the latest request only)
    /// that carry all the required tags and none of the excluded ones, each an entry, sorted by
    /// title, date or size.
    /// </summary>
    public abstract class GenericFileProvider<TData, TDisplay> : GenericEntryProvider<TData, TDisplay>
        where TData : GenericFileEntry, new()
        where TDisplay : Component
    {
        private readonly RectTransform _prefab;
        protected readonly List<string> _requiredTags;
        protected readonly List<string> _excludedTags;

        /// <summary>The number of the latest request; results of earlier ones are dropped.</summary>
        protected int _requestCounter;
        protected string _latestError;
        protected bool _contentReady;

        private List<TData> _entries = new List<TData>();

        /// <summary>The files of the latest result, before the tags filter them.</summary>
        public List<BackendFileInfo> RawList { get; private set; }

        /// <summary>Whether the latest result asked the frame to show the list afresh (from its top).</summary>
        public bool ResetView { get; private set; }

        public event Action OnEntriesUpdated;

        protected GenericFileProvider(RectTransform prefab, List<string> requiredTags, List<string> excludedTags)
        {
            _prefab = prefab;
            _requiredTags = requiredTags ?? new List<string>();
            _excludedTags = excludedTags ?? new List<string>();
        }

        public override RectTransform GetPrefab() => _prefab;

        public override bool ContentIsReady() => _contentReady;

        public override bool IsRealContentProvider() => true;

        /// <summary>A request starts: the old entries go, the list is not ready until its result.</summary>
        protected void ClearOnStartRequest()
        {
            _entries = new List<TData>();
            _contentReady = false;
            OnEntriesUpdated?.Invoke();
        }

        protected void OnFileListReady(List<BackendFileInfo> files, int requestCounter, bool resetView = true)
        {
            if (requestCounter != _requestCounter)
            {
                return;
            }
            RawList = files;
            var size = _prefab != null ? _prefab.rect.size : Vector2.zero;
            var entries = new List<TData>();
            foreach (var file in files ?? new List<BackendFileInfo>())
            {
                var tags = file.tags ?? new List<string>();
                if (!_requiredTags.All(tags.Contains) || _excludedTags.Any(tags.Contains))
                {
                    continue;
                }
                var entry = new TData();
                entry.Init(file, size);
                entries.Add(entry);
            }
            _entries = entries;
            _contentReady = true;
            ResetView = resetView;
            // A refiltering without a reset is the browser's own while it lays out its providers: it is not told again.
            if (resetView)
            {
                OnEntriesUpdated?.Invoke();
            }
        }

        protected void HandleErrorResult(string error, int requestCounter)
        {
            if (requestCounter != _requestCounter)
            {
                return;
            }
            Debug.LogWarning("[GenericFileProvider] " + error);
            _latestError = error;
            _entries = new List<TData>();
            _contentReady = true;
            OnEntriesUpdated?.Invoke();
        }

        protected override List<TData> GetTypedEntries(ref string errorMessage)
        {
            if (_latestError != null)
            {
                errorMessage = _latestError;
            }
            var sorted = _entries.ToList();
            sorted.Sort(Compare);
            if (!_sortSmallestFirst)
            {
                sorted.Reverse();
            }
            return sorted;
        }

        private int Compare(TData x, TData y)
        {
            int result = _sortMode switch
            {
                ThumbnailSortMode.Size => x.FileInfo.fileSize.CompareTo(y.FileInfo.fileSize),
                ThumbnailSortMode.Date => string.CompareOrdinal(x.FileInfo.lastModifiedWithTime, y.FileInfo.lastModifiedWithTime),
                _ => 0,
            };
            return result != 0 ? result : string.Compare(x.FileInfo.GetDisplayTitle(), y.FileInfo.GetDisplayTitle(), StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
