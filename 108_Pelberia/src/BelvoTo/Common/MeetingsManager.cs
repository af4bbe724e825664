/*
 * Fetches meetings through the storage manager, classifies each one against the current UTC time,
 * and publishes the list and a notify flag through a MeetingsStateHolder. Init must run first,
 * because the fetch and evaluation paths use the storage manager, user state and holder it sets.
 * FetchMeetings cancels any earlier fetch and starts a new one. That fetch updates a per-id
 * dictionary of last seen states, and the notify flag is raised when a meeting in the selected
 * workspace is new or has changed into InProgress or AboutToStart. Login-state changes empty the
 * dictionary unless the new state is LoggedIn.
 */
using Modules.BackendConnection;
using Modules.SynergyXR_SynergyAppState.Scripts;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using BelvoTo.ContentSystem;

namespace BelvoTo.Common
{
    /// <summary>
    /// Fetches meetings and tracks their states to decide whether the user should be notified.
    /// </summary>
    public class MeetingsManager : MonoBehaviour, MeetingsStateHolder.ICallbackHandler
    {
        /// <summary>
        /// When set and running in the editor, four generated meetings are appended to every
        /// fetched list.
        /// </summary>
        [SerializeField]
        private bool _injectDebugMeetings;
        /// <summary>
        /// Holds the last state computed for each meeting id, so a later fetch can tell a
        /// transition from a repeat. Ids missing from a later fetch stay here until a login-state
        /// change clears the dictionary.
        /// </summary>
        private readonly Dictionary<string, MeetingState> _meetingStateById = new Dictionary<string, MeetingState>();

        private MeetingsStateHolder _meetingsState;
        private SynergyUserState _userState;
        private StorageManager _storageManager;
        /// <summary>
        /// Belongs to the newest fetch. Earlier fetches keep their own cancelled token.
        /// </summary>
        private CancellationTokenSource _fetchMeetingsCts;

        /// <summary>
        /// Subscribes to login-state changes before the holder exists. The callback only touches
        /// the dictionary and user state, so this order is harmless.
        /// </summary>
        public void Init(StorageManager storageManager)
        {
            _storageManager = storageManager;

            _userState = SynergyStateManager.GetSingleton<SynergyUserState>();
            SynergyStateManager.Subscribe(this, OnLoginStateChanged, _userState.UserLoginState);

            // Init states
            _meetingsState = new MeetingsStateHolder
            {
                CallbackHandler = this
            };

            // Published after the callback handler is assigned, so the holder is complete when
            // others see it.
            _meetingsState.Publish();
        }

        private void OnLoginStateChanged()
        {
            ClearMeetingsDictOnLogin();
        }

        private void ClearMeetingsDictOnLogin()
        {
            // Dict shouldn't be cleared when log in is complete since meetings have already been fetched through auto-login
            if (_userState.UserLoginState.Value == SynergyUserState.LoginState.LoggedIn)
            {
                return;
            }

            if (_meetingStateById.Count == 0)
            {
                return;
            }

            // After clearing, every meeting is treated as new on the next evaluation, so one that
            // is already in progress can raise the notify flag again.
            _meetingStateById.Clear();
        }

        public void FetchMeetings()
        {
            // Cancel prev. request
            if (_fetchMeetingsCts != null)
            {
                // The older DoFetchMeetings still holds this token. It sees the cancellation at
                // its check after the await and discards its result.
                _fetchMeetingsCts.Cancel();
                _fetchMeetingsCts = null;
            }

            _fetchMeetingsCts = new CancellationTokenSource();
            // Not awaited. DoFetchMeetings is async void and catches its own exceptions.
            DoFetchMeetings(_fetchMeetingsCts.Token);
        }

        private async void DoFetchMeetings(CancellationToken cancellationToken)
        {
            try
            {
                // The token is not passed to GetSynergyMeetings. Cancellation is therefore
                // observed only here and after the response arrives.
                cancellationToken.ThrowIfCancellationRequested();

                var (synergyMeetings, synergyHttpError) = await _storageManager.GetSynergyMeetings();
                if (synergyHttpError != null)
                {
                    Debug.Log("Could not fetch meetings from endpoint - " + synergyHttpError.ErrorText);
                    return;
                }

                // Skips a second enumeration when the result is already an array. A null result
                // makes ToArray throw, which is logged by the general catch.
                var metings = synergyMeetings as SynergyMeeting[] ?? synergyMeetings.ToArray();

                // Inserts meetings about to start and just started for testing purposes
                if (_injectDebugMeetings && Application.isEditor)
                {
                    // Passed by ref because the method replaces the array variable with a longer
                    // array.
                    InjectDebugMeetings(ref metings);
                }

                // If task being cancelled, fail peacefully and gracefully.
                cancellationToken.ThrowIfCancellationRequested();

                // Evaluate whether to notify user for new scheduled meetings
                // Fire and forget
                EvaluateWhetherToNotifyUser(metings);

                // EvaluateWhetherToNotifyUser runs synchronously up to its first await. The
                // dictionary is therefore already updated when the list is published.
                _meetingsState.Meetings.Set(metings);
            }
            catch (OperationCanceledException)
            {
                Debug.Log("Cancelling old meetings fetch request.");
            }
            catch (Exception e)
            {
                Debug.LogError($"Unexpected error while fetching meetings - {e}");
            }
        }

        /// <summary>
        /// Notify becomes true if any meeting in the selected workspace is unseen or changed, and
        /// is now InProgress or AboutToStart. For example, a meeting stored as AboutToStart that is
        /// now InProgress notifies, while an unchanged InProgress meeting or a newly Ended one does
        /// not. A false result is also written, after waiting up to 10 seconds for a workspace
        /// connection.
        /// </summary>
        public async void EvaluateWhetherToNotifyUser(SynergyMeeting[] meetings)
        {
            var notify = false;
            // Captured before the await so a workspace switch during the wait can be detected.
            var currentWorkspace = _userState.SelectedWorkSpace.Value.WorkspaceId;
            foreach (var meeting in meetings)
            {
                var newMeetingState = GetCurrentMeetingState(meeting);
                if (!_meetingStateById.TryGetValue(meeting.id, out var oldMeetingState) || oldMeetingState != newMeetingState)
                {
                    _meetingStateById[meeting.id] = newMeetingState;
                    notify |= (newMeetingState == MeetingState.InProgress || newMeetingState == MeetingState.AboutToStart) && currentWorkspace == meeting.workspace;
                }
            }

            try
            {
                // Relies on NetworkState values being ordered, with every state at or past
                // WorkspaceConnected counting as connected.
                await WaitUntilConditionMet(() => _userState.ConnectionState.Value >= SynergyUserState.NetworkState.WorkspaceConnected);
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                return;
            }

            // Make sure workspace has not changed since meetings relevant to previous workspace.
            if (_userState.SelectedWorkSpace.Value.WorkspaceId != currentWorkspace)
                return;

            _meetingsState.ShouldNotifyUser.Set(notify, false);
        }

        /// <summary>
        /// Polls the condition every 10 milliseconds, since Task.Delay takes an int as
        /// milliseconds. The same value 10 is also used as a 10-second deadline. A condition
        /// already true returns without delay.
        /// </summary>
        private async Task WaitUntilConditionMet(Func<bool> condition)
        {
            int timeout = 10; // seconds

            CancellationTokenSource cts = new CancellationTokenSource();
            cts.CancelAfter(TimeSpan.FromSeconds(timeout));

            try
            {
                // If the token fires between delays the next delay starts already cancelled and
                // throws, so a timeout never returns normally with the condition still false.
                while (!condition())
                {
                    await Task.Delay(timeout, cts.Token);
                }
            }
            catch (TaskCanceledException)
            {
                // Turns the timeout into a general Exception, which EvaluateWhetherToNotifyUser
                // logs before returning without setting the flag.
                throw new Exception("[Meetings] - Condition was not met within specified timespan");
            }
            finally
            {
                cts.Dispose();
            }
        }

        /// <summary>
        /// Both boundaries are inclusive and the in-progress test runs first, so a meeting starting
        /// exactly now is InProgress. Threshold is compared with TotalMinutes. With a threshold of
        /// 10, a start 5 minutes away gives AboutToStart and 15 minutes 10 seconds away gives
        /// NotStartedYet.
        /// </summary>
        public MeetingState GetCurrentMeetingState(SynergyMeeting meeting)
        {
            // Set meeting state
            MeetingState state = MeetingState.NotStartedYet;
            var currentTime = DateTime.UtcNow;

            if (meeting.startTimeUtc <= currentTime && meeting.endTimeUtc >= currentTime)
            {
                state = MeetingState.InProgress;
            }
            else if (meeting.startTimeUtc >= currentTime)
            {
                var timespanTillSchedule = meeting.startTimeUtc - currentTime;
                state = timespanTillSchedule.TotalMinutes < _meetingsState.MeetingStartThreshold.Value ?
                    MeetingState.AboutToStart :
                    MeetingState.NotStartedYet;
            }
            else if (meeting.endTimeUtc <= currentTime)
            {
                state = MeetingState.Ended;
            }

            return state;
        }

        #region Debug
        /// <summary>
        /// Builds four meetings with fixed ids and times relative to now. Repeated fetches
        /// therefore track their transitions: one that ended starting in 12 or 25 seconds moves
        /// from AboutToStart to InProgress, and one ending in 15 seconds moves from InProgress to
        /// Ended. Their workspace is a fixed string, so they raise the flag only when that
        /// workspace is selected.
        /// </summary>
        private void InjectDebugMeetings(ref SynergyMeeting[] unmodifiedMeetings)
        {
            var updatedMeetings = unmodifiedMeetings.ToList();
            var meetingToEnd = new SynergyMeeting()
            {
                endTimeUtc = DateTime.UtcNow.AddHours(2),
                startTimeUtc = DateTime.UtcNow.AddSeconds(25),
                bookedBy = "madeupname@meetings.example",
                id = "somerandomid1",
                participants = new SynergyMeetingParticipant[]
                {
                new SynergyMeetingParticipant()
                {
                    // Uses the current user's login name and display name, falling back to empty
                    // strings when null.
                    email = _userState.UserLoginName.Value ?? "",
                    name = _userState.UserName.Value ?? "",
                    userDisplayName = _userState.UserName.Value ?? ""
                }
                },
                meetingType = "debug meeting",
                spaceId = "ZjRjZTY3MzYtMTVlOC00ZGVjLTlkMzktZDI0MjMwOTM4YjhmLnNwYWNl",
                title = "INJECTED - About to start",
                workspace = "demo-workspace-development"
            };
            var meetingJustStarted = new SynergyMeeting()
            {
                endTimeUtc = DateTime.UtcNow.AddSeconds(15),
                startTimeUtc = DateTime.UtcNow.AddHours(-2),
                bookedBy = "madeupname@meetings.example",
                id = "somerandomid2",
                participants = new SynergyMeetingParticipant[]
                {
                new SynergyMeetingParticipant()
                {
                    email = _userState.UserLoginName.Value ?? "",
                    name = _userState.UserName.Value ?? "",
                    userDisplayName = _userState.UserName.Value ?? ""
                }
                },
                meetingType = "debug meeting",
                spaceId = "ZjRjZTY3MzYtMTVlOC00ZGVjLTlkMzktZDI0MjMwOTM4YjhmLnNwYWNl",
                title = "INJECTED - About to end",
                workspace = "demo-workspace-development"
            };
            var meetingStartsInFifteen = new SynergyMeeting()
            {
                endTimeUtc = DateTime.UtcNow.AddHours(1),
                startTimeUtc = DateTime.UtcNow.AddMinutes(15).AddSeconds(10),
                bookedBy = "madeupname@meetings.example",
                id = "somerandomid3",
                participants = new SynergyMeetingParticipant[]
                {
                new SynergyMeetingParticipant()
                {
                    email = _userState.UserLoginName.Value ?? "",
                    name = _userState.UserName.Value ?? "",
                    userDisplayName = _userState.UserName.Value ?? ""
                }
                },
                meetingType = "debug meeting",
                spaceId = "ZjRjZTY3MzYtMTVlOC00ZGVjLTlkMzktZDI0MjMwOTM4YjhmLnNwYWNl",
                title = "INJECTED - Starts in fifteen",
                workspace = "demo-workspace-development"
            };
            var meetingStartsInOne = new SynergyMeeting()
            {
                endTimeUtc = DateTime.UtcNow.AddHours(1),
                startTimeUtc = DateTime.UtcNow.AddSeconds(12),
                bookedBy = "madeupname@meetings.example",
                id = "somerandomid4",
                participants = new SynergyMeetingParticipant[]
                {
                new SynergyMeetingParticipant()
                {
                    email = _userState.UserLoginName.Value ?? "",
                    name = _userState.UserName.Value ?? "",
                    userDisplayName = _userState.UserName.Value ?? ""
                }
                },
                meetingType = "debug meeting",
                spaceId = "ZjRjZTY3MzYtMTVlOC00ZGVjLTlkMzktZDI0MjMwOTM4YjhmLnNwYWNl",
                title = "INJECTED - Starts in one",
                workspace = "demo-workspace-development"
            };
            updatedMeetings.Add(meetingToEnd);
            updatedMeetings.Add(meetingJustStarted);
            updatedMeetings.Add(meetingStartsInFifteen);
            updatedMeetings.Add(meetingStartsInOne);
            // Replaces the caller's array through the ref parameter. The original array is left
            // unchanged.
            unmodifiedMeetings = updatedMeetings.ToArray();
        }
        #endregion
    }
}
