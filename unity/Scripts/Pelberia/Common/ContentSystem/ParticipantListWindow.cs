/*
 * Keeps one row per active session user, ordered by actor number, and rebuilds all rows whenever
 * player properties change or a user leaves while the window is shown. Event subscriptions are
 * added in ShowWindow and dropped in HideWindow. Only the local user's microphone state is known
 * when rows are built; another row learns it only when it is muted from here. Update refreshes the
 * distances every _distanceInterval seconds, measured on the horizontal plane only.
 */
using System.Collections.Generic;
using System.Linq;
using BelvoTo.Synergy.Shared.UI;
using BelvoTo.VRVoiceConnector;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Setup;
using Photon.Pun;
using UnityEngine;

namespace Pelberia.Common.ContentSystem
{
    /// <summary>
    /// The participants of the session: one row each with name, role, distance and microphone,
    /// where a row's mute button mutes that user (or asks them to unmute).
    /// </summary>
    public class ParticipantListWindow : AbstractListWindow
    {
        [SerializeField, Tooltip("Seconds between distance updates.")] private float _distanceInterval = 1f;

        private readonly List<ParticipantListEntry> _entries = new List<ParticipantListEntry>();
        private MultiplayerManager _multiplayerManager;
        /// <summary>
        /// Time at or after which Update next recomputes distances; it starts at zero, so the first
        /// Update refreshes at once.
        /// </summary>
        private float _nextDistanceUpdate;

        public IReadOnlyList<ParticipantListEntry> Entries => _entries;

        public override void Initialize(CommonSetupScript referenceManager)
        {
            base.Initialize(referenceManager);
            _multiplayerManager = referenceManager.MultiplayerManager;
        }

        public override void ShowWindow()
        {
            base.ShowWindow();
            if (_multiplayerManager != null)
            {
                // Removing before adding keeps a single subscription if ShowWindow runs again
                // without HideWindow in between.
                _multiplayerManager.PlayerPropsChanged -= Rebuild;
                _multiplayerManager.PlayerPropsChanged += Rebuild;
                _multiplayerManager.UserLeftSession -= OnUserLeft;
                _multiplayerManager.UserLeftSession += OnUserLeft;
            }
        }

        public override void HideWindow()
        {
            if (_multiplayerManager != null)
            {
                _multiplayerManager.PlayerPropsChanged -= Rebuild;
                _multiplayerManager.UserLeftSession -= OnUserLeft;
            }
            base.HideWindow();
        }

        protected override void PopulateList()
        {
            // Without a multiplayer manager, the list builds empty.
            var users = _multiplayerManager != null ? _multiplayerManager.GetActiveSessionUsers() : new List<MultiplayerManager.SessionUser>();
            foreach (var user in users.OrderBy(u => u.ActorNumber))
            {
                // Other users' rows start with MicOnDefined false, since their microphone state is
                // unknown here.
                bool local = user.ActorNumber == PhotonNetwork.LocalPlayer.ActorNumber;
                var participant = new ParticipantInfo
                {
                    ActorNumber = user.ActorNumber,
                    DisplayName = user.UserName,
                    Email = user.UserEmailName,
                    MicOn = local && PlayerAudio.GetIsVoiceEnabled(),
                    MicOnDefined = local,
                    DistanceInMeters = -1f,
                };
                var entry = Instantiate(ListEntryPrefab, ListParent).GetComponent<ParticipantListEntry>();
                entry.SetupListEntry(participant);
                entry.OnMuteToggled += OnMuteToggled;
                _entries.Add(entry);
            }
            // Fills the distances as soon as the rows exist instead of waiting for the next Update
            // tick; rows start at -1, meaning unknown.
            UpdateDistances();
            base.PopulateList();
        }

        protected override void ClearList()
        {
            foreach (var entry in _entries)
            {
                if (entry != null)
                {
                    Destroy(entry.gameObject);
                }
            }
            _entries.Clear();
            base.ClearList();
        }

        private void Rebuild()
        {
            // Events can still arrive while the window's object is inactive; such a rebuild is
            // skipped.
            if (!gameObject.activeSelf)
            {
                return;
            }
            // Clearing first keeps a rebuild from adding a second row for each user.
            ClearList();
            PopulateList();
        }

        private void OnUserLeft(string userId, string userName)
        {
            Rebuild();
        }

        /// <summary>A row's microphone was on: that user is muted; it was off: they are asked to unmute.</summary>
        private void OnMuteToggled(ParticipantInfo participant, bool micWasOn)
        {
            MultiplayerStateManager?.SendMuteMic(participant.ActorNumber, micWasOn);
            // Only a mute changes the row here. An unmute request leaves the row as it is.
            if (micWasOn)
            {
                participant.MicOn = false;
                participant.MicOnDefined = true;
                _entries.FirstOrDefault(e => e.Participant == participant)?.Refresh();
            }
        }

        private void Update()
        {
            if (Time.time >= _nextDistanceUpdate)
            {
                // The next time is counted from now, so a long pause gives one update rather than
                // several in a row.
                _nextDistanceUpdate = Time.time + _distanceInterval;
                UpdateDistances();
            }
        }

        /// <summary>How far each user's avatar stands from this user (unknown ones stay hidden).</summary>
        private void UpdateDistances()
        {
            var camera = Camera.main;
            // Players come only from a PhotonMatchMaker; with any other matchmaker, or none, every
            // distance stays -1.
            var players = (ReferenceManager?.MatchMaker as PhotonMatchMaker)?.GetNetworkedPlayersObjects();
            foreach (var entry in _entries)
            {
                float distance = -1f;
                if (camera != null && players != null && players.TryGetValue(entry.Participant.ActorNumber, out var player) && player != null)
                {
                    var offset = player.transform.position - camera.transform.position;
                    // Height is ignored. For example, an offset of (3, 1.5, 4) gives 5 m.
                    offset.y = 0f;
                    distance = offset.magnitude;
                }
                entry.Participant.DistanceInMeters = distance;
                // Every row is written, so a row whose avatar has gone goes back to -1.
                entry.RefreshDynamics();
            }
        }
    }
}
