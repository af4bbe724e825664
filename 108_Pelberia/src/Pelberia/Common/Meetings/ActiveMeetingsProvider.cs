/*
 * Builds the meeting entries shown in a generic browser from the backend meeting state. The
 * constructor waits for state singletons in a nested order: the space list on its own, then the
 * user state, then the meetings holder, after which it subscribes to meeting, login and
 * training-mode changes and to matchmaker room list updates. In guest, demo and demo-ended login
 * states a meetings change drops ended meetings, sorts them by start, schedules a timed refresh
 * and keeps the spaces those meetings use. RefreshMeetings then filters by workspace, time window
 * and training mode, adds live player counts, publishes the entries and asks the meetings state
 * whether to notify the user.
 */
using Modules.BackendConnection;
using Modules.SynergyXR_SynergyAppState.Scripts;
using Pelberia.Common.Setup;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.GenericBrowser;
using BelvoTo.ContentSystem.Tags;
using BelvoTo.InternalBackend;
using BelvoTo.Multiplayer;

namespace Pelberia.Common.Meetings
{
    public class ActiveMeetingsProvider : GenericEntryProvider<MeetingsDataEntry, MeetingsEntryUI>, IDisposable
    {
        /// <summary>
        /// Raised when the entry list is replaced, but only while the user is in demo mode.
        /// </summary>
        public event Action SessionListEmptyStateUpdated;

        private readonly RectTransform _meetingPrefab;
        private readonly Sprite _fallbackSprite;
        private SynergyUserState _userState;

        private MeetingsStateHolder _meetingsState;
        private StorageManager _storageManager;
        private IMatchMaker _matchMaker;
        private SpaceListState _spaceListState;
        private List<SynergyMeeting> _backendMeetingList = new List<SynergyMeeting>();
        private List<BackendFileInfo> _backendFileInfos = new List<BackendFileInfo>();
        private CancellationTokenSource _scheduledUpdateCancelToken;
        /// <summary>
        /// Latest room list from the matchmaker; stays null until the first update, which leaves
        /// every live participant count at 0.
        /// </summary>
        private RoomEntry[] _liveRooms;

        private List<MeetingsDataEntry> _meetingEntries = new List<MeetingsDataEntry>();

        /// <summary>
        /// Invoked after every rebuild of the entry list.
        /// </summary>
        public Action OnEntriesUpdated;

        /// <summary>
        /// The setter is what raises SessionListEmptyStateUpdated; changing the list in place, as
        /// OnMeetingListUpdate does with Clear, raises nothing.
        /// </summary>
        private List<MeetingsDataEntry> MeetingEntries
        {
            get => _meetingEntries;
            set
            {
                _meetingEntries = value;
                if (_userState != null && _userState.UserLoginState.Value == SynergyUserState.LoginState.DemoMode)
                {
                    SessionListEmptyStateUpdated?.Invoke();
                }
            }
        }

        public int EntryCount => _meetingEntries.Count;

        public ActiveMeetingsProvider(RectTransform meetingPrefab, Sprite fallbackSprite)
        {
            _meetingPrefab = meetingPrefab;
            _fallbackSprite = fallbackSprite;
            _storageManager = CommonSetupScript.StaticReference.ContentSpaceManager.StorageManager;

            // Until this callback runs, _spaceListState is null and OnMeetingListUpdate treats the
            // space list as unavailable.
            SynergyStateManager.WaitForSingleton<SpaceListState>(this, () =>
            {
                _spaceListState = SynergyStateManager.GetSingleton<SpaceListState>();
            });

            SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () =>
            {
                _matchMaker = CommonSetupScript.StaticReference.MatchMaker;
                _userState = SynergyStateManager.GetSingleton<SynergyUserState>();
                _matchMaker.EventRoomListUpdated += OnRoomListUpdated;

                // Nested inside the user-state callback so the subscriptions below can read
                // _userState, which is set just above.
                SynergyStateManager.WaitForSingleton<MeetingsStateHolder>(this, () =>
                {
                    _meetingsState = SynergyStateManager.GetSingleton<MeetingsStateHolder>();
                    SynergyStateManager.Subscribe(this, OnMeetingsChanged, _meetingsState.Meetings);
                    SynergyStateManager.Subscribe(this, OnUserLoginStateChanged, _userState.UserLoginState);
                    SynergyStateManager.Subscribe(this, OnTrainingModeChanged, _userState.InTrainingMode);
                });
            });
        }

        private void OnRoomListUpdated(RoomEntry[] liveRooms)
        {
            _liveRooms = liveRooms;
            // Room lists that arrive before the meetings state exists are only stored; they are
            // used by the first later refresh.
            if (_meetingsState == null)
            {
                return;
            }
            RefreshAllMeetings();
        }

        private void OnMeetingsChanged()
        {
            RefreshAllMeetings();
        }

        private async void RefreshAllMeetings()
        {
            // Only guest, demo and demo-ended states rebuild the list; any other login state
            // leaves the current entries as they are.
            switch (_userState.UserLoginState.Value)
            {
                case SynergyUserState.LoginState.GuestMode:
                case SynergyUserState.LoginState.DemoEnded:
                case SynergyUserState.LoginState.DemoMode:
                    // Cancels the pending timed refresh before ScheduleUpdate creates a new one,
                    // so at most one scheduled refresh from this path is waiting.
                    if (_scheduledUpdateCancelToken != null)
                    {
                        _scheduledUpdateCancelToken.Cancel();
                        _scheduledUpdateCancelToken = null;
                    }
                    SynergyMeeting[] meetings = _meetingsState.Meetings.Value;
                    // With no meetings in state, the previous entries and schedule are kept.
                    if (meetings == null)
                    {
                        return;
                    }
                    meetings = SortMeetings(meetings);
                    ScheduleUpdate(meetings);
                    OnMeetingListUpdate(meetings);
                    break;
            }
        }

        /// <summary>
        /// Drops meetings whose end is already past (one ending exactly now is kept) and orders the
        /// rest by start time, earliest first.
        /// </summary>
        private SynergyMeeting[] SortMeetings(SynergyMeeting[] meetings)
        {
            return  meetings.Where(meeting => DateTime.UtcNow <= meeting.endTimeUtc)
                  .OrderBy(meetingEntry => meetingEntry.startTimeUtc)
                  .ToArray();
        }

        /// <summary>
        /// Collects, for each meeting, the delays until its display next changes: reaching the
        /// start threshold, the start itself and the end, and waits for the smallest. Example with
        /// a 15-minute threshold: start in 60 min and end in 120 min gives 45 and 120, so the
        /// refresh comes in 45 min; start in 10 min gives 10 and the end delay.
        /// </summary>
        private void ScheduleUpdate(SynergyMeeting[] meetings)
        {
            int threshold = _meetingsState.MeetingStartThreshold.Value;
            List<TimeSpan> delayToNextUpdate = new List<TimeSpan>();

            foreach (SynergyMeeting meeting in meetings)
            {
                // Schedule the switch from the "XY days, HH hr, mm min" countdown to the about-to-start state
                if (meeting.startTimeUtc >= DateTime.UtcNow)
                {
                    TimeSpan timeToMeeting = meeting.startTimeUtc - DateTime.UtcNow;
                    if (timeToMeeting.TotalMinutes >= threshold)
                    {
                        TimeSpan timeLeft = (timeToMeeting - TimeSpan.FromMinutes(threshold));
                        delayToNextUpdate.Add(timeLeft);
                    }
                    else
                    {
                        delayToNextUpdate.Add(timeToMeeting);
                    }
                }

                if (meeting.endTimeUtc >= DateTime.UtcNow)
                {
                    delayToNextUpdate.Add(meeting.endTimeUtc - DateTime.UtcNow);
                }
            }

            // No future start, threshold or end means no timer is set.
            if (delayToNextUpdate.IsNullOrEmpty())
            {
                return;
            }

            _scheduledUpdateCancelToken = new CancellationTokenSource();
            WaitForScheduledUpdate(delayToNextUpdate.Min(), _scheduledUpdateCancelToken.Token);
        }

        async Task WaitForScheduledUpdate(TimeSpan delay, CancellationToken cancellationToken)
        {
            // Task.Delay rejects delays above int.MaxValue milliseconds (about 24.8 days), so
            // longer waits are clamped; the refresh then simply reschedules from the new current
            // time.
            TimeSpan maxDelay = TimeSpan.FromMilliseconds(int.MaxValue);
            await Task.Delay(delay > maxDelay ? maxDelay : delay, cancellationToken);
            // A full refresh rebuilds the entries and schedules the next wake-up, keeping the
            // chain going.
            RefreshAllMeetings();
        }

        protected virtual async Task OnMeetingListUpdate(SynergyMeeting[] meetings)
        {
            _backendMeetingList = meetings.ToList();
            // Empties the list object previously returned by GetTypedEntries; RefreshMeetings then
            // replaces it with a new list.
            _meetingEntries.Clear();

            var meetingIds = meetings.Select(meeting => meeting.spaceId).ToHashSet();
            // Keeps only spaces referenced by some meeting; when the space list is not available
            // the cache is emptied and RefreshMeetings skips every meeting.
            if (_spaceListState != null && _spaceListState.SpaceAvailable.Value == Availability.Available)
            {
                _backendFileInfos = _spaceListState.SpaceList.Value
                    .Where(space => meetingIds.Contains(space.id))
                    .ToList();
            }
            else
            {
                _backendFileInfos.Clear();
            }

            RefreshMeetings();
        }

        private void RefreshMeetings()
        {
            // Every entry is sized from the prefab's rect.
            Vector2 size = _meetingPrefab.GetComponent<RectTransform>().rect.size;
            string currentWorkspaceId = _userState.SelectedWorkSpace.Value.WorkspaceId;
            List<MeetingsDataEntry> newMeetingEntries = new List<MeetingsDataEntry>();

            foreach (SynergyMeeting meeting in _backendMeetingList)
            {
                if (meeting.workspace != currentWorkspaceId)
                {
                    continue;
                }

                // A meeting whose space is not in the cached space list gets no entry.
                BackendFileInfo backendFileInfo = _backendFileInfos.FirstOrDefault(backendFileInfo => meeting.spaceId == backendFileInfo.id);
                if (backendFileInfo == null)
                {
                    continue;
                }

                if (!ShouldDisplayMeeting(meeting))
                {
                    continue;
                }

                if (IsMeetingFiltered(backendFileInfo))
                {
                    continue;
                }

                int liveParticipants = 0;
                // A room belongs to the meeting when its name contains the meeting id; the first
                // such room supplies the count. Before any room list arrives the count stays 0.
                RoomEntry? liveRoomEntry = _liveRooms?.FirstOrDefault(room => room.Name.Contains(meeting.id));
                if (liveRoomEntry.HasValue)
                {
                    liveParticipants = liveRoomEntry.Value.CurrentPlayers;
                }

                var entry = new MeetingsDataEntry();
                entry.Init(meeting, liveParticipants, size);
                entry.FileInfo = backendFileInfo;
                newMeetingEntries.Add(entry);
            }

            // Assigning through the property lets demo-mode listeners know the list changed.
            MeetingEntries = newMeetingEntries;
            OnEntriesUpdated?.Invoke();

            // The notification check gets the full meeting array from state, not the filtered
            // entries built above.
            SynergyMeeting[] meetings = _meetingsState.Meetings.Value;
            _meetingsState.CallbackHandler.EvaluateWhetherToNotifyUser(meetings);
        }

        protected virtual bool ShouldDisplayMeeting(SynergyMeeting meeting)
        {
            DateTime now = DateTime.UtcNow;

            // The window runs from threshold minutes before the start to the end. With a 10-minute
            // threshold, start 14:00 and end 15:00, the meeting shows from 13:50 through 15:00.
            var isMeetingInTimeWindow = meeting.startTimeUtc.AddMinutes(-_meetingsState.MeetingStartThreshold.Value) <= now && meeting.endTimeUtc >= now;
            return isMeetingInTimeWindow;
        }

        private bool IsMeetingFiltered(BackendFileInfo fileInfo)
        {
            // Filter meetings which could not be launched because they are on a different entry point
            if (!TagDefinitions.IsTrainingSpace(fileInfo) && _userState.InTrainingMode)
            {
                return true;
            }

            return false;
        }

        private void OnUserLoginStateChanged()
        {
            SynergyUserState.LoginState loginState = _userState.UserLoginState.Value;
            switch (loginState)
            {
                case SynergyUserState.LoginState.GuestMode:
                case SynergyUserState.LoginState.DemoEnded:
                    // Reset meeting state when in guest mode or when demo has ended
                    _meetingsState.Meetings.Set(Array.Empty<SynergyMeeting>(), false);
                    break;
            }
        }

        private void OnTrainingModeChanged()
        {
            // Rebuilds from the cached meeting and space lists without reading the backend state
            // again or rescheduling the timer.
            RefreshMeetings();
        }

        public override RectTransform GetPrefab() => _meetingPrefab;
        public override bool ContentIsReady() => true;
        public override bool IsRealContentProvider() => true;

        /// <summary>
        /// The thumbnail is loaded from the meeting's space file, with the fallback sprite shown
        /// until then.
        /// </summary>
        protected override void MakeEntryReadyForDisplay(MeetingsDataEntry entry, MeetingsEntryUI display, string[] searchWords, out Sprite placeholderThumbnail, out BackendFileInfo thumbnailHoldingFile, BrowserFrameState state)
        {
            thumbnailHoldingFile = entry.FileInfo;
            placeholderThumbnail = _fallbackSprite;

            display.AssignValues(entry);
            display.HighlightSearchTerms(searchWords);
        }

        protected override void UpdateEntryDisplay(MeetingsDataEntry entry, MeetingsEntryUI display, string[] searchWords, BrowserFrameState state)
        {
            display.AssignValues(entry);
            display.HighlightSearchTerms(searchWords);
        }

        /// <summary>
        /// Returns the live list reference and leaves errorMessage unchanged.
        /// </summary>
        protected override List<MeetingsDataEntry> GetTypedEntries(ref string errorMessage) => _meetingEntries;

        /// <summary>
        /// The refresh timer and the room list handler are released; state subscriptions remain registered.
        /// </summary>
        public void Dispose()
        {
            _scheduledUpdateCancelToken?.Dispose();
            if (_matchMaker != null)
            {
                _matchMaker.EventRoomListUpdated -= OnRoomListUpdated;
            }
        }
    }
}
