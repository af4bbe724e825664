/*
 * Builds a browser's tiles from the entry providers it is given and keeps them in step with the
 * search and sort state. A layout pass is BeginLayout, then AddProvider in display order, then
 * EndLayout, which runs Relayout. Relayout also runs whenever the search string changes, through
 * the subscription made in Init. Tiles are kept by provider and entry id, so later passes reuse
 * and reorder them and destroy only those no longer shown. Init must run before any layout, and
 * Cleanup undoes it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace BelvoTo.ContentSystem.GenericBrowser
{
    /// <summary>
    /// A browser's list: the providers its browser lays out (between BeginLayout and EndLayout), one
    /// tile each of their entries that the search words match, in the providers' order and sorting,
    /// the thumbnails of the files the tiles name, and a message while nothing is there. Its state
    /// (search, sorting, selection) is what the browser's controls change, through the frame.
    /// </summary>
    public class GenericBrowserFrame : MonoBehaviour, BrowserFrameState.ICallbackHandler
    {
        [SerializeField] private RectTransform _content;
        [SerializeField] private ScrollRect _scrollRect;
        [SerializeField] private TMP_Text _noContentText;
        [SerializeField] private GameObject _loadingIndicator;
        [SerializeField] private GameObject _sideBar;
        /// <summary>Covers the frame while a popup of it is open; pressing it closes the popup.</summary>
        [SerializeField] public Button _invisibleCloseBtn;

        private readonly List<IEntryProvider> _providers = new List<IEntryProvider>();
        /// <summary>
        /// The key is the provider plus the entry's GetUniqueId. Two providers can show the same id
        /// without clashing, while a repeated id within one provider maps to one tile.
        /// </summary>
        private readonly Dictionary<(IEntryProvider, string), RectTransform> _tiles = new Dictionary<(IEntryProvider, string), RectTransform>();
        /// <summary>
        /// Rebuilt on each Relayout in sibling order; Tiles exposes it.
        /// </summary>
        private readonly List<RectTransform> _shownTiles = new List<RectTransform>();
        /// <summary>
        /// True between BeginLayout and EndLayout. Relayout returns early meanwhile, so a search
        /// change cannot lay out a half-filled provider list.
        /// </summary>
        private bool _inLayout;

        public BrowserFrameState State { get; private set; }

        public string NoContentMessage { get; set; } = "";

        /// <summary>The tiles shown, in order.</summary>
        public IReadOnlyList<RectTransform> Tiles => _shownTiles;

        /// <summary>Raised when the frame's popup is closed by the frame (CloseUI); the handlers are dropped then.</summary>
        public event Action OnUiClosed;

        public void Init()
        {
            // A second Init call does nothing, because a frame that has state is already set up.
            if (State != null)
            {
                return;
            }
            if (_content == null)
            {
                // With no container assigned, tiles are placed directly under this object.
                _content = (RectTransform)transform;
            }
            State = new BrowserFrameState { CallbackHandler = this };
            if (_invisibleCloseBtn != null)
            {
                _invisibleCloseBtn.onClick.AddListener(CloseUI);
                _invisibleCloseBtn.gameObject.SetActive(false);
            }
            // Relayout reruns whenever the search string state changes.
            SynergyStateManager.Subscribe(this, Relayout, State.SearchString);
        }

        public void Cleanup()
        {
            // Subscriptions are dropped first so that no search change can run Relayout during
            // teardown. Setting State to null then makes BeginLayout and Relayout no-ops until
            // Init runs again.
            SynergyStateManager.ClearAllSubscriptions(this);
            if (_invisibleCloseBtn != null)
            {
                _invisibleCloseBtn.onClick.RemoveListener(CloseUI);
            }
            _providers.Clear();
            ClearTiles();
            State = null;
        }

        /// <summary>Starts laying out anew; false before Init, when there is nothing to lay out in.</summary>
        public bool BeginLayout()
        {
            if (State == null)
            {
                return false;
            }
            _inLayout = true;
            // A pass replaces the provider list entirely. Existing tiles stay until EndLayout's
            // Relayout decides which ones are still used.
            _providers.Clear();
            return true;
        }

        public void AddProvider(IEntryProvider provider)
        {
            // Providers added outside BeginLayout/EndLayout are ignored, and so are nulls.
            if (_inLayout && provider != null)
            {
                _providers.Add(provider);
            }
        }

        public void EndLayout()
        {
            // EndLayout without a prior BeginLayout does nothing.
            if (!_inLayout)
            {
                return;
            }
            _inLayout = false;
            Relayout();
        }

        public void StopScrollMovement()
        {
            if (_scrollRect != null)
            {
                _scrollRect.StopMovement();
            }
        }

        public void CloseUI()
        {
            if (_invisibleCloseBtn != null)
            {
                _invisibleCloseBtn.gameObject.SetActive(false);
            }
            // The handlers are taken and cleared before they are invoked. A handler that
            // subscribes again is therefore kept for the next close instead of being called now.
            var handlers = OnUiClosed;
            OnUiClosed = null;
            handlers?.Invoke();
        }

        /// <summary>Shows the providers' entries that match the search words; tiles shown before are updated, not made again.</summary>
        private void Relayout()
        {
            if (State == null || _inLayout)
            {
                return;
            }
            // Lower-cased and split on spaces, so "Pump  Valve" gives ["pump","valve"]. An empty
            // search gives no words, and then every entry matches.
            var searchWords = (State.SearchString.Value ?? "").ToLowerInvariant()
                .Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            var shown = new List<(IEntryProvider Provider, List<BaseDataEntry> Entries)>();
            string error = null;
            bool loading = false;
            foreach (var provider in _providers)
            {
                // The sort mode is pushed to each provider before its entries are requested, so
                // they come back in the frame's order.
                provider.SetSortMode(State.SortMode.Value, State.SortSmallestFirst.Value);
                string providerError = null;
                // Entries that are not content (buttons, headings) always pass. Content must
                // contain every word: with ["pump","valve"], "valve pump 2" matches and "pump 2"
                // does not.
                var entries = provider.GetEntries(ref providerError)
                    .Where(entry => !entry.CountsAsContent || searchWords.All(word => (entry.SearchString ?? "").Contains(word)))
                    .ToList();
                // Only the first provider error is kept.
                error ??= providerError;
                // The frame counts as loading while any real content provider is not ready.
                loading |= provider.IsRealContentProvider() && !provider.ContentIsReady();
                shown.Add((provider, entries));
            }
            // A headline goes with the provider after it: left out while that one shows nothing.
            for (int i = 0; i < shown.Count; i++)
            {
                // With the order [headline, files, headline] and no files shown, both headlines
                // are emptied; the last one because nothing follows it.
                if (shown[i].Provider is HeadlineProvider headline && !headline.ShowWithoutEntries &&
                    (i + 1 >= shown.Count || shown[i + 1].Entries.Count == 0))
                {
                    shown[i] = (headline, new List<BaseDataEntry>());
                }
            }

            var used = new HashSet<(IEntryProvider, string)>();
            _shownTiles.Clear();
            foreach (var (provider, entries) in shown)
            {
                foreach (var entry in entries)
                {
                    var key = (provider, entry.GetUniqueId());
                    // A key seen earlier in this pass is skipped, so no tile is placed twice.
                    if (!used.Add(key))
                    {
                        continue;
                    }
                    // A tile destroyed elsewhere compares equal to null in Unity, so it is made
                    // again.
                    bool newTile = !_tiles.TryGetValue(key, out var tile) || tile == null;
                    if (newTile)
                    {
                        tile = Instantiate(provider.GetPrefab(), _content);
                        tile.gameObject.SetActive(true);
                        _tiles[key] = tile;
                    }
                    // The sibling index follows the shown order, so reused tiles move to match a
                    // new sort or search.
                    tile.SetSiblingIndex(_shownTiles.Count);
                    _shownTiles.Add(tile);
                    // New tiles are filled fully and name a placeholder and a thumbnail file.
                    // Reused tiles are only updated, so each tile loads its thumbnail once.
                    provider.ShowEntry(entry, tile, newTile, searchWords, State, out var placeholder, out var thumbnailFile);
                    if (newTile)
                    {
                        ShowThumbnail(tile, placeholder, thumbnailFile);
                    }
                }
            }
            // The keys are copied first because entries are removed from the dictionary inside the
            // loop.
            foreach (var key in _tiles.Keys.Where(key => !used.Contains(key)).ToList())
            {
                if (_tiles[key] != null)
                {
                    Destroy(_tiles[key].gameObject);
                }
                _tiles.Remove(key);
            }

            // Headlines and buttons do not count, so the no-content message can still appear
            // beneath them.
            bool anyContent = shown.Any(s => s.Entries.Any(entry => entry.CountsAsContent));
            if (_loadingIndicator != null)
            {
                _loadingIndicator.SetActive(loading);
            }
            if (_noContentText != null)
            {
                _noContentText.text = error ?? NoContentMessage;
                // A provider error replaces NoContentMessage. The text shows only when nothing
                // counts as content, loading is over and the text is not empty.
                _noContentText.gameObject.SetActive(!anyContent && !loading && !string.IsNullOrEmpty(_noContentText.text));
            }
        }

        /// <summary>The placeholder first, then the file's thumbnail once the storage has it.</summary>
        private async void ShowThumbnail(RectTransform tile, Sprite placeholder, BackendFileInfo thumbnailFile)
        {
            var display = tile.GetComponent<BaseEntryUI>();
            if (display == null)
            {
                return;
            }
            display.SetThumbnail(placeholder);
            var storage = ContentSpaceManager.SafeInstance != null ? ContentSpaceManager.SafeInstance.StorageManager : null;
            if (thumbnailFile == null || storage == null)
            {
                return;
            }
            var (bytes, error) = await storage.GetThumbnailAsync(thumbnailFile);
            // display is checked again because the tile may have been destroyed during the await,
            // which Unity's null check catches.
            if (error != null || bytes == null || bytes.Length == 0 || display == null)
            {
                return;
            }
            // LoadImage resizes this texture to the image. The sprite then covers the whole
            // texture, with its pivot at the centre.
            var texture = new Texture2D(2, 2);
            if (texture.LoadImage(bytes))
            {
                display.SetThumbnail(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f)));
            }
        }

        private void ClearTiles()
        {
            // Already destroyed tiles are skipped, and both collections are emptied afterwards.
            foreach (var tile in _tiles.Values.Where(tile => tile != null))
            {
                Destroy(tile.gameObject);
            }
            _tiles.Clear();
            _shownTiles.Clear();
        }

        #region BrowserFrameState.ICallbackHandler

        public void SetSearchString(string searchString)
        {
            State.SearchString.Set(searchString ?? "");
        }

        public void SetSortMode(ThumbnailSortMode sortMode, bool smallestFirst)
        {
            SynergyStateManager.CallbackAsOne(() =>
            {
                State.SortMode.Set(sortMode);
                State.SortSmallestFirst.Set(smallestFirst);
            });
        }

        public void SetOrToggleSortMode(ThumbnailSortMode sortMode, bool smallestFirstByDefault)
        {
            // Choosing the current mode again flips the direction, and a different mode starts at
            // its default. Date ascending followed by Date gives descending.
            SetSortMode(sortMode, State.SortMode.Value == sortMode ? !State.SortSmallestFirst.Value : smallestFirstByDefault);
        }

        public void GetState(ContentBrowserSetting settings)
        {
            settings.SearchString = State.SearchString.Value;
            // The mode is stored as its int value, which SetState casts back.
            settings.SortMode = (int)State.SortMode.Value;
            settings.SortSmallestFirst = State.SortSmallestFirst.Value;
        }

        public void SetState(ContentBrowserSetting settings)
        {
            SynergyStateManager.CallbackAsOne(() =>
            {
                // A null saved search becomes empty, as it does in SetSearchString.
                State.SearchString.Set(settings.SearchString ?? "");
                State.SortMode.Set((ThumbnailSortMode)settings.SortMode);
                State.SortSmallestFirst.Set(settings.SortSmallestFirst);
            });
        }

        public void ToggleSidebar(bool visible)
        {
            if (_sideBar != null)
            {
                _sideBar.SetActive(visible);
            }
        }

        #endregion
    }
}
