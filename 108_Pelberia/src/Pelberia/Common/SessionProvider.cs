/*
 * Builds the session browser's list from matchmaker room updates. Each room list is filtered by
 * ShouldIgnoreRoomEntry, wrapped as SessionDataEntry objects and swapped into _latestEntries.
 * Thumbnails come from two id-to-file maps, filled from the existing-space and new-space
 * providers' raw lists. RefreshThumbnailFileReferences re-links every entry whenever rooms or
 * either map change. All subscriptions are made once the SynergyUserState singleton exists, and
 * Dispose removes them. The browser base reads entries through GetTypedEntries, which sorts in
 * place, and MakeEntryReadyForDisplay, which picks a placeholder sprite by space type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Pelberia.Common.Multiplayer;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.InternalBackend;
using BelvoTo.InternalBackend.Analytics;
using BelvoTo.Multiplayer;

namespace Pelberia.Common
{
    public class SessionProvider : GenericEntryProvider<SessionDataEntry, SessionEntryUI>, IDisposable
    {
        private bool disposedValue;

        private Synergy.SynergyAppState.SynergyUserState _userState;

        IMatchMaker _matchMaker;
        public event Action OnEntriesUpdated;

        /// <summary>
        /// The setter raises SessionListEmptyStateUpdated only when the connection state is at
        /// least Connected_OfflineRoom. While _userState is null, the lifted comparison is false
        /// and nothing is raised.
        /// </summary>
        private List<SessionDataEntry> LatestEntries
        {
            get => _latestEntries;
            set
            {
                _latestEntries = value;
                if (_userState?.ConnectionState.Value >= Synergy.SynergyAppState.SynergyUserState.NetworkState.Connected_OfflineRoom)
                {
                    SessionListEmptyStateUpdated?.Invoke();
                }
            }
        }
        
        /// <summary>
        /// Counts entries after filtering, not the raw matchmaker rooms.
        /// </summary>
        public int LiveSessionCount
        {
            get { return _latestEntries.Count; }
        }

        /// <summary>
        /// Keeps the last raw room list so FilterRoomList can rerun on a training-mode change
        /// without a new matchmaker update.
        /// </summary>
        private List<RoomEntry> _mathcMakerRooms = new List<RoomEntry>();
        private List<SessionDataEntry> _latestEntries = new List<SessionDataEntry>();
        /// <summary>
        /// A reusable buffer. FilterRoomList fills it and swaps it with the latest list, so the two
        /// lists alternate roles on each update.
        /// </summary>
        private List<SessionDataEntry> _workingList = new List<SessionDataEntry>();
        private readonly RectTransform _sessionPrefab;
        private readonly List<NewSpaceProvider> _newSpaceProviders;
        private readonly List<ExistingSpaceProvider> _existingSpaceProviders;
        private readonly Sprite _missingThumbnailFallback;
        private readonly Sprite _scannedEnvironmentThumbnail;
        private readonly Sprite _quickArSpaceThumbnail;
        public event Action SessionListEmptyStateUpdated;
        /// <summary>
        /// Both maps are keyed by the id part of a session name. The room map is filled from
        /// new-space providers and the space map from existing-space providers.
        /// </summary>
        private readonly Dictionary<string, BackendFileInfo> _roomIdToFileInfo = new ();
        private readonly Dictionary<string, BackendFileInfo> _spaceIdToFileInfo = new ();

        public SessionProvider(RectTransform sessionPrefab, List<NewSpaceProvider> newSpaceProviders, List<ExistingSpaceProvider> existingSpaceProviders, Sprite missingThumbnailFallback, Sprite scannedEnvironmentThumbnail, Sprite quickArSpaceThumbnail)
        {
            _sessionPrefab = sessionPrefab;
            _newSpaceProviders = newSpaceProviders;
            _existingSpaceProviders = existingSpaceProviders;
            _missingThumbnailFallback = missingThumbnailFallback;
            _scannedEnvironmentThumbnail = scannedEnvironmentThumbnail;
            _quickArSpaceThumbnail = quickArSpaceThumbnail;
            
            // All wiring waits for the user-state singleton, so no room updates arrive and
            // _userState stays null until then. The two calls at the end seed the thumbnail maps
            // from any lists the providers already hold.
            Synergy.StateManager.SynergyStateManager.WaitForSingleton<Synergy.SynergyAppState.SynergyUserState>(this, () =>
            {
                _matchMaker = Common.Setup.CommonSetupScript.StaticReference.MatchMaker;
                _userState = Synergy.StateManager.SynergyStateManager.GetSingleton<Synergy.SynergyAppState.SynergyUserState>();
                Synergy.StateManager.SynergyStateManager.Subscribe<SessionProvider>(
                    this, 
                    OnTrainingModeChanged, 
                    _userState.InTrainingMode);
                _matchMaker.EventRoomListUpdated += OnRoomListUpdated;
                
                foreach (NewSpaceProvider provider in _newSpaceProviders)
                {
                    provider.OnEntriesUpdated += OnNewSpaceUpdated;
                }

                foreach (ExistingSpaceProvider provider in _existingSpaceProviders)
                {
                    provider.OnEntriesUpdated += OnExistingSpaceUpdated;
                }
                OnExistingSpaceUpdated();
                OnNewSpaceUpdated();
            });
        }

        private void OnExistingSpaceUpdated()
        {
            List<BackendFileInfo> combinedRawList = new List<BackendFileInfo>();
            foreach (ExistingSpaceProvider provider in _existingSpaceProviders)
            {
                if (provider.RawList != null)
                {
                    combinedRawList.AddRange(provider.RawList);
                }
            }
            
            // An empty combined list leaves the previous map and thumbnails in place.
            if (combinedRawList.Count == 0)
            {
                return; // only use valid results
            }
            
            _spaceIdToFileInfo.Clear();
            foreach (BackendFileInfo fileInfo in combinedRawList)
            {
                // If several providers list the same id, the later one overwrites the earlier.
                _spaceIdToFileInfo[fileInfo.id] = fileInfo;
            }
            RefreshThumbnailFileReferences();
            OnEntriesUpdated?.Invoke();
        }

        private void OnNewSpaceUpdated()
        {
            List<BackendFileInfo> combinedRawList = new List<BackendFileInfo>();
            foreach (NewSpaceProvider provider in _newSpaceProviders)
            {
                if (provider.RawList != null)
                {
                    combinedRawList.AddRange(provider.RawList);
                }
            }
            
            if (combinedRawList.Count == 0)
            {
                return; // only use valid results
            }
            
            _roomIdToFileInfo.Clear();
            foreach (BackendFileInfo fileInfo in combinedRawList)
            {
                _roomIdToFileInfo[fileInfo.id] = fileInfo;
            }
            RefreshThumbnailFileReferences();
            OnEntriesUpdated?.Invoke();
        }
        private void RefreshThumbnailFileReferences()
        {
            foreach (SessionDataEntry entry in _latestEntries)
            {
                BackendFileInfo fileInfo = null;
                // A type of "S" looks up the space map, and any other type uses the room map. An
                // entry with no match gets null, which clears an earlier thumbnail.
                SynergyMultiplayerManager.SplitSessionId(entry.SessionName, out _, out var entryType, out var id);
                if (entryType == "S")
                {
                    _spaceIdToFileInfo.TryGetValue(id, out fileInfo);
                }
                else
                {
                    _roomIdToFileInfo.TryGetValue(id, out fileInfo);
                }
                entry.ThumbnailFile = fileInfo;
            }
        }

        #region IDisposable Support
        // This code added to correctly implement the disposable pattern.
        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls unhook only once. The finalizer path, with
            // disposing false, only sets the flag.
            if (!disposedValue)
            {
                if (disposing)
                {
                    Synergy.StateManager.SynergyStateManager.ClearAllSubscriptions(this);
                    if (_matchMaker != null)
                    {
                        _matchMaker.EventRoomListUpdated -= OnRoomListUpdated;
                    }

                    foreach (NewSpaceProvider provider in _newSpaceProviders)
                    {
                        provider.OnEntriesUpdated -= OnNewSpaceUpdated;
                    }

                    foreach (ExistingSpaceProvider provider in _existingSpaceProviders)
                    {
                        provider.OnEntriesUpdated -= OnExistingSpaceUpdated;
                    }
                }
                disposedValue = true;
            }
        }

        ~SessionProvider() { Dispose(false); }

        // This code added to correctly implement the disposable pattern.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion

        private void OnRoomListUpdated(RoomEntry[] rooms)
        {
            _mathcMakerRooms.Clear();
            // The rooms are copied into the provider's own list, which FilterRoomList reads later.
            _mathcMakerRooms.AddRange(rooms);
            FilterRoomList();
        }
        private void FilterRoomList()
        {
            // Building new entries
            _workingList.Clear();

            // The prefab's rect size is read once and given to every new entry.
            var prefabToSpawn = _sessionPrefab.GetComponent<RectTransform>();
            var prefabSize = prefabToSpawn.rect.size;
            
            foreach (var roomEntry in _mathcMakerRooms)
            {
                if (!ShouldIgnoreRoomEntry(roomEntry))
                {
                    var newDataEntry = new SessionDataEntry();
                    newDataEntry.Init(roomEntry, prefabSize);

                    _workingList.Add(newDataEntry);
                }
            }

            // Update entries
            (_workingList, LatestEntries) = (LatestEntries, _workingList);

            // New entries start without thumbnails, so they are re-linked before listeners are
            // notified.
            RefreshThumbnailFileReferences();
                
            // Rebuild content
            OnEntriesUpdated?.Invoke();
        }

        
        /// <summary>
        /// Excludes room entries that belong to other session types or do not match the current training mode
        /// </summary>
        private bool ShouldIgnoreRoomEntry(RoomEntry roomEntry)
        {
            // A room without lobby properties is shown only outside training mode.
            if (roomEntry.LobbyProperties == null || roomEntry.LobbyProperties.Count == 0)
                return _userState.InTrainingMode.Value;
            
            // Example: property "5" set to "main" passes, any other value hides the room, and a
            // missing key passes this check.
            if(roomEntry.LobbyProperties.ContainsKey("5") && roomEntry.LobbyProperties["5"] != "main")
                return true;
            
            if(roomEntry.LobbyProperties.ContainsKey("SynergyMeeting"))
                return true;
            
            if(roomEntry.LobbyProperties.ContainsKey("ProcedureBuilderSession"))
                return true;

            // In training mode only rooms marked TrainingSpace remain. Outside training mode both
            // kinds pass, unless TrainingSpaceMultiuserId is present.
            if (!roomEntry.LobbyProperties.ContainsKey("TrainingSpace") && _userState.InTrainingMode.Value)
                return true;

            if (roomEntry.LobbyProperties.ContainsKey("TrainingSpaceMultiuserId"))
                return true;

            return false;
        }

        private void OnTrainingModeChanged()
        {
            FilterRoomList();
        }

        public override RectTransform GetPrefab()
        {
            return _sessionPrefab;
        }

        /// <summary>
        /// Passthrough means physical tags without AR tags and gets the scanned-environment sprite.
        /// AR gets the quick-AR sprite, and anything else keeps the missing-thumbnail fallback. For
        /// passthrough and AR the file is nulled so the placeholder shows. Without a file, only
        /// Space_Physical equal to "1" counts as AR.
        /// </summary>
        protected override void MakeEntryReadyForDisplay(SessionDataEntry entry, SessionEntryUI display, string[] searchWords,  out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile, Synergy.SynergyAppState.BrowserFrameState state)
        {
            thumbnailHoldingFile = entry.ThumbnailFile;
            placeholderThumbnail = _missingThumbnailFallback;
            bool isPassthrough = false, isAR = false;
            if (thumbnailHoldingFile == null)
            {
                if (entry.RoomEntry.LobbyProperties != null && entry.RoomEntry.LobbyProperties.ContainsKey("Space_Physical") && entry.RoomEntry.LobbyProperties["Space_Physical"] == "1")
                {
                    isAR = true;
                }
            }
            else
            {
                List<string> tags = thumbnailHoldingFile.tags;
                isPassthrough = (thumbnailHoldingFile != null && TagDefinitions.ContainsPhysicalTags.Any(tag => tags.Contains(tag)) && !TagDefinitions.ContainsARTags.Any(tag => tags.Contains(tag)));
                isAR = (thumbnailHoldingFile != null && TagDefinitions.ContainsARTags.Any(tag => tags.Contains(tag)));
            }
            if (isPassthrough)
            {
                placeholderThumbnail = _scannedEnvironmentThumbnail;
            }
            else if (isAR)
            {
                placeholderThumbnail = _quickArSpaceThumbnail;
            }
            if (isPassthrough|| isAR)
            {
                thumbnailHoldingFile = null;
            }
            display.AssignValues(entry);
            display.HighlightSearchTerms(searchWords);
        }

        protected override void UpdateEntryDisplay(SessionDataEntry entry, SessionEntryUI display, string[] searchWords, Synergy.SynergyAppState.BrowserFrameState state)
        {
            display.AssignValues(entry, false);
            display.HighlightSearchTerms(searchWords);
        }

        protected override List<SessionDataEntry> GetTypedEntries(ref string errorMessage)
        {
            // Sorts the shared list in place each time entries are requested and returns that same
            // list.
            SortByMode(_latestEntries);
            return _latestEntries;
        }

        /// <summary>
        /// Each comparer breaks ties with the next: host name, then creation time, then title, then
        /// session name. An unknown mode logs and leaves the order unchanged. Descending order
        /// comes from reversing the ascending sort.
        /// </summary>
        private void SortByMode(List<SessionDataEntry> entries)
        {
            Comparison<SessionDataEntry> comparer = null;
            switch (_sortMode)
            {
                case Synergy.SynergyAppState.ThumbnailSortMode.SortAlphabetical:
                    comparer = TitleComparer;
                    break;
                case Synergy.SynergyAppState.ThumbnailSortMode.SortDate:
                    comparer = LastModifiedComparer;
                    break;
                case Synergy.SynergyAppState.ThumbnailSortMode.SortHostName:
                    comparer = HostNameComparer;
                    break;
                default:
                    Debug.Log("Cannot sort type " + typeof(SessionDataEntry).Name + " in mode " + _sortMode);
                    return;
            }
            entries.Sort(comparer);
            if (!_sortSmallestFirst)
            {
                entries.Reverse();
            }
        }

        private int HostNameComparer(SessionDataEntry x, SessionDataEntry y)
        {
            // string.Compare is culture-sensitive and orders null before any string.
            int result = string.Compare(x.Creator, y.Creator);
            if (result != 0)
            {
                return result;
            }
            return LastModifiedComparer(x, y);
        }

        private int LastModifiedComparer(SessionDataEntry x, SessionDataEntry y)
        {
            int result = x.CreatedUTC.CompareTo(y.CreatedUTC);
            if (result != 0)
            {
                return result;
            }
            return TitleComparer(x, y);
        }

        private int TitleComparer(SessionDataEntry x, SessionDataEntry y)
        {
            int result = string.Compare(x.Title, y.Title);
            if (result != 0)
            {
                return result;
            }
            return string.Compare(x.SessionName, y.SessionName);
        }

        public override bool ContentIsReady()
        {
            return true;
        }

        public override bool IsRealContentProvider()
        {
            return true;
        }
    }
}
