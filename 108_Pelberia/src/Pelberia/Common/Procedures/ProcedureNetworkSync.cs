/*
 * Keeps one procedure player's state in step across a Photon room, with the master client acting
 * as the authority. Clients send most requests to the master by RPC. The master checks them
 * against its own state and rebroadcasts them to every player via the server, and in some cases
 * also applies them locally by calling the RPC method directly. When the local mode first reaches
 * TransitioningIncoming, a client asks the master for the full state, while a master serves any
 * queued requesters. Init must run before anything else, since every member relies on the
 * PhotonView and player state it caches.
 */
using System.Text;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Newtonsoft.Json;
using Photon.Pun;
using Photon.Realtime;
using StompyRobot.SRDebugger.Services;
using Synergy.SynergyAppState;
using Pelberia.Common.Setup;
using UnityEngine;
using Synergy.StateManager;
using BelvoTo.ModelImportExport;
using BelvoTo.UnityUtil;
using UnityEngine.UI;
using BelvoTo.Multiplayer.PhotonImplementation;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Registers itself with the Photon networking client for in-room callbacks in Init and
    /// unregisters in OnDestroy; the interface members near the end have empty bodies.
    /// </summary>
    public class ProcedureNetworkSync : MonoBehaviour, IInRoomCallbacks
    {
        private PhotonView _photonView;
        /// <summary>
        /// Actor numbers of players that asked for the procedure state and have not been served
        /// yet; a set, so repeated requests from one actor collapse into a single send.
        /// </summary>
        private HashSet<int> _playersWaitingForState = new HashSet<int>();

        private ProcedurePlayerState _playerState;
        /// <summary>
        /// Master status seen at the last CheckMasterClient run; without force, the check only acts
        /// when this differs from the current status.
        /// </summary>
        private bool _wasMasterClient;
        /// <summary>
        /// Platform from the most recent RpcGoToPlayerState, or HoloLens2 until one arrives; reused
        /// as the default platform in RequestAllGoToState and sent with lock changes and history
        /// handoffs.
        /// </summary>
        PlatformState.Type _latestPlatform = PlatformState.Type.HoloLens2;

        /// <summary>
        /// Caches the PhotonView on this GameObject and the player's state, then subscribes only to
        /// the Mode field, so OnPlayerStateChanged runs on mode changes.
        /// </summary>
        internal void Init(ProcedurePlayer procedurePlayer)
        {
            _photonView = GetComponent<PhotonView>();
            _playerState = procedurePlayer.State;
            PhotonNetwork.NetworkingClient.AddCallbackTarget(this);

            SynergyStateManager.Subscribe<ProcedureNetworkSync>(this, OnPlayerStateChanged,
                new StateFieldBase[] { _playerState.Mode });
        }
        /// <summary>
        /// Pairs the AddCallbackTarget call in Init, so Photon stops calling into this component
        /// once it is destroyed.
        /// </summary>
        private void OnDestroy() {
            PhotonNetwork.NetworkingClient.RemoveCallbackTarget(this);
        }

        // just to avoid duplicate calls when next procedure unlocks
        private bool _setupDone = false;
        /// <summary>
        /// Runs the master/client check once each time the mode enters TransitioningIncoming. After
        /// the first setup, notifications raised while LanguageRequested, GuidanceRequested or
        /// JumpRequested is set are ignored; CheckMasterClient and the guidance/jump RPCs set these
        /// flags before acting. Example: Uninitialized arms the trigger, TransitioningIncoming runs
        /// the check and disarms it, and later notifications at that mode do nothing until the mode
        /// drops below it again.
        /// </summary>
        private void OnPlayerStateChanged()
        {
            if (_setupDone) {
                if (_playerState.LanguageRequested.Value || _playerState.GuidanceRequested.Value || _playerState.JumpRequested.Value) {
                    return;
                }
            }

            // Any mode before TransitioningIncoming re-arms the one-shot trigger, so a later
            // return to TransitioningIncoming runs the check again.
            if (_playerState.Mode.Value < ProcedurePlayerMode.TransitioningIncoming) {
                _onReadyTriggerCheck = true;
            }
            // Forces the check, because _wasMasterClient may already equal the current status and
            // would otherwise suppress it.
            if (_playerState.Mode.Value == ProcedurePlayerMode.TransitioningIncoming && _onReadyTriggerCheck) {
                _onReadyTriggerCheck = false;
                CheckMasterClient(true);
                _setupDone = true;
            }
        }
        /// <summary>
        /// Starts armed, so the first arrival at TransitioningIncoming triggers even if no lower
        /// mode was seen before.
        /// </summary>
        private bool _onReadyTriggerCheck = true;

        /// <summary>
        /// With force set, acts regardless of role changes; otherwise only when master status
        /// flipped since the last call. A client drops its queue and asks the master for state; a
        /// master tries to serve the queue.
        /// </summary>
        private void CheckMasterClient(bool force = false)
        {
            var isMasterClient = PhotonNetwork.IsMasterClient;
            if (force || isMasterClient != _wasMasterClient)
            {
                _wasMasterClient = isMasterClient;
                if (!isMasterClient) { // client
                    // if we reconnect as client, we do not need waiting players
                    _playersWaitingForState.Clear();
                    RequestProcedureState();
                }
                else { // master client
                    // if we were client and become master, see if we need to send the current state to somebody
                    CheckForWaitingPlayers();
                }
                
                // Set in both branches, so the next Mode notification after setup is also skipped
                // for the master.
                _playerState.LanguageRequested.Set(true);//avoid spurious change event
            }
        }
        
        /// <summary>
        /// Sends the local actor number to the master, which queues it and answers through
        /// SendPlayerState once its own state is ready.
        /// </summary>
        public void RequestProcedureState() {
            var client = PhotonNetwork.LocalPlayer.ActorNumber;
            Debug.Log("RequestProcedureState " + client);
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<int>(RPCRequestProcedureState), RpcTarget.MasterClient, new object[] { client });
        }
        
        
        /// <summary>
        /// Master side of RequestProcedureState. If the master is not yet at TransitioningIncoming,
        /// the request stays queued until CheckForWaitingPlayers runs again from CheckMasterClient.
        /// </summary>
        [PunRPC]
        void RPCRequestProcedureState(int requestingPlayer) {
            Debug.Log("RPCRequestProcedureState " + requestingPlayer);
            _playersWaitingForState.Add(requestingPlayer);
            CheckForWaitingPlayers();
        }
        
        /// <summary>
        /// Serves the queue only on a master whose Mode is valid and at least
        /// TransitioningIncoming. The encoded state, history and settings are read once and reused
        /// for every waiting player. The set is cleared after the loop, so a player SendPlayerState
        /// could not find is not retried.
        /// </summary>
        private void CheckForWaitingPlayers() {
            if (PhotonNetwork.IsMasterClient && _playerState.Mode.Valid && _playerState.Mode.Value >= ProcedurePlayerMode.TransitioningIncoming) {
                // our state should be valid enough
                if (_playersWaitingForState.Count > 0) {
                    (var encodedTransitionState, var playbackHistory) = _playerState.CallbackHandler.GetEncodedPlayerState();
                    var desiredLanguage = _playerState.ActiveLanguage.Value;
                    var panelVisible = _playerState.PanelVisible.Value;
                    var guidanceEnabled = _playerState.GuidanceEnabled;
                    var jumpEnabled = _playerState.JumpEnabled;
                    var volume = _playerState.Volume.Value;
                    foreach (var waitingPlayer in _playersWaitingForState) {
                        SendPlayerState(
                            waitingPlayer, encodedTransitionState, playbackHistory, desiredLanguage, panelVisible, guidanceEnabled, jumpEnabled, volume);
                    }
                    _playersWaitingForState.Clear();
                }
            }
        }
        
        /// <summary>
        /// Sends the settings first, then RpcExpectHistoryAsFile, so the receiver is ready for a
        /// file-based history before the upload starts. Returns without sending anything when the
        /// actor number no longer maps to a player in the room.
        /// </summary>
        private void SendPlayerState(int requestingPlayer, string transitionState, string playbackHistory,
            string desiredLanguage, bool panelVisible, bool guidanceEnabled, bool jumpEnabled, float volume) {
            Debug.Log($"Procedure: SendPlayerState Sending to {requestingPlayer}: Language: {desiredLanguage}, PanelVisible: {panelVisible}, Guidance: {guidanceEnabled}, Jump: {jumpEnabled} and state: {transitionState}");
            var p = PhotonMessageManager.GetPlayerFromActorNumber(requestingPlayer);
            if (p is null)
                return;
            
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<bool>(RpcChangeGuidanceMode), p, new object[] { guidanceEnabled });
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<bool>(RpcChangeJumpMode), p, new object[] { jumpEnabled });
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<string>(RpcChangeLanguage), p, new object[] { desiredLanguage });
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<bool>(RpcChangePanelState), p, new object[] { panelVisible });
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<float>(RpcChangeVolume), p, new object[] { volume });
            PhotonMessageManager.SendMessage(_photonView, new System.Action(RpcExpectHistoryAsFile), p);
            UploadHistory(requestingPlayer, playbackHistory, transitionState);
        }
        

        /// <summary>
        /// Tells the callback handler on the receiving client that the history will come as a file
        /// rather than inline.
        /// </summary>
        [PunRPC]
        void RpcExpectHistoryAsFile() {
            _playerState.CallbackHandler.ExpectHistoryAsFile();
        }

        /// <summary>
        /// A null history returns early, so nothing is passed to the callback handler. Truncation
        /// only affects the log: a 25000-character history logs its first 10000 characters, but all
        /// 25000 are encoded as UTF-8 and handed to SendHistoryAsync together with the transition
        /// state.
        /// </summary>
        private void UploadHistory(int requestingPlayer, string playbackHistory, string transitionState) {
            if (playbackHistory == null) {
                return;
            }
            var output = playbackHistory;
            if (output.Length > 10000) {
                //Cut it to exclude viu rendering issues
                output = output.Substring(0, 10000);
            }
            Debug.Log("Uploading playbackHistory of length " + playbackHistory.Length + "\n" + output);
            var playbackHistoryBytes = Encoding.UTF8.GetBytes(playbackHistory);
            _playerState.CallbackHandler.SendHistoryAsync(requestingPlayer, playbackHistoryBytes, transitionState);
        }
        
        /// <summary>
        /// Sends the given transition state and storage URI to one player, with the current lock
        /// state and latest platform and no extra state to append.
        /// </summary>
        public void SendHistoryToPlayer(int requestingPlayer, string tempStorageUri, string transitionState) {
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<string, string, bool, PlatformState.Type, string>(RpcGoToPlayerState),
                PhotonMessageManager.GetPlayerFromActorNumber(requestingPlayer),
                transitionState, tempStorageUri, _playerState.CallbackHandler.IsLocked(), _latestPlatform, null);

        }

        /// <summary>
        /// Records the platform before applying, so later RequestAllGoToState calls without a
        /// platform reuse it. A master that broadcasts this RPC also calls it directly.
        /// </summary>
        [PunRPC]
        void RpcGoToPlayerState(string transitionState, string playbackHistoryURL, bool locked, PlatformState.Type platform, string stateToAddToPlaybackHistory)
        {
            Debug.Log("Procedure: RpcGoToPlayerState Go to state: " + transitionState + " locked " + locked);
            _latestPlatform = platform;
            Debug.Log("Got playbackHistoryURL " + playbackHistoryURL);
            if (stateToAddToPlaybackHistory != null) {
                Debug.Log("Got state to add of length "+ stateToAddToPlaybackHistory.Length);
            }
            _playerState.CallbackHandler.GoToPlayerState(transitionState, playbackHistoryURL, locked, platform, stateToAddToPlaybackHistory);
        }
        
        /// <summary>
        /// A platform of 0 means "use the latest known platform". The request goes to the master,
        /// and the outgoing queue is flushed so it leaves without waiting for the next send tick.
        /// </summary>
        internal void RequestAllGoToState(string transitionState, PlatformState.Type platform = 0, bool manuallyCompleted = true, string stateToAddToPlaybackHistory = null) {
            Debug.Log("Procedure: RequestAllGoToState " + transitionState);
            if (platform == 0) {
                platform = _latestPlatform;
            }
            if (stateToAddToPlaybackHistory != null) {
                Debug.Log("Got state to add of length "+ stateToAddToPlaybackHistory.Length);
            }
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<string, bool, PlatformState.Type, string>(RpcRequestAllGoToState), RpcTarget.MasterClient, 
                transitionState, manuallyCompleted, platform, stateToAddToPlaybackHistory);
            SendOutgoingNetworkCommandsImmediately();
        }

        /// <summary>
        /// Master side: a change goes through only while the procedure is locked and either the
        /// target state differs from the current one or the request is not manually completed.
        /// Example: locked, same state and manuallyCompleted true logs "No change permitted"; the
        /// same case with manuallyCompleted false proceeds. A null result from MergeStateIfNeeded
        /// sends nothing. Otherwise the state is broadcast, flushed, and applied locally as well.
        /// </summary>
        [PunRPC]
        void RpcRequestAllGoToState(string transitionState, bool manuallyCompleted, PlatformState.Type platform, string stateToAddToPlaybackHistory) {
            Debug.Log("Procedure: RpcRequestAllGoToState Sending to all manual " + manuallyCompleted + " state: " + transitionState);
            var manuallyCompletedFalseOrNotSameState = !_playerState.CallbackHandler.IsCurrentPlayerState(transitionState) || !manuallyCompleted;
            if (_playerState.CallbackHandler.IsLocked() && manuallyCompletedFalseOrNotSameState) {
                transitionState = _playerState.CallbackHandler.MergeStateIfNeeded(transitionState);
                if (transitionState != null) {
                    PhotonMessageManager.SendMessage(
                        _photonView, new System.Action<string, string, bool, PlatformState.Type, string>(RpcGoToPlayerState), RpcTarget.AllViaServer,
                        transitionState, null, true, platform, stateToAddToPlaybackHistory);
                    SendOutgoingNetworkCommandsImmediately();
                    RpcGoToPlayerState(transitionState, null, true, platform, stateToAddToPlaybackHistory);
                }
            }
            else {
                Debug.Log("No change permitted");
            }
        }
        
        /// <summary>
        /// Only the master may start an event step change; other players return silently. The
        /// master broadcasts the step, flushes it and applies it locally as well.
        /// </summary>
        internal void RequestAllPlayersGotoEventStep(string eventConfigurationId, int stepIndex, PlatformState.Type platform) {
            if (!PhotonNetwork.IsMasterClient) {
                return;
            }
            var senderId = PhotonNetwork.LocalPlayer.ActorNumber;
            Debug.Log($"[Events][{eventConfigurationId}] Player {senderId} requests all players go to event step {stepIndex}");

            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<string, int, int, PlatformState.Type>(RpcGotoEventStep), RpcTarget.AllViaServer, eventConfigurationId, senderId, stepIndex, platform);
            SendOutgoingNetworkCommandsImmediately();
            RpcGotoEventStep(eventConfigurationId, senderId, stepIndex, platform);

        }
        [PunRPC]
        void RpcGotoEventStep(string eventConfigurationId, int playerId, int stepIndex, PlatformState.Type platform) {
            // Receives the event step and hands it to the callback handler; playerId is only used
            // for the log line.
            Debug.Log($"[Events][{eventConfigurationId}] Player {playerId} requested me to go to event step {stepIndex}");
            _playerState.CallbackHandler.GotoEventStep(eventConfigurationId, stepIndex, platform);
        }


        
        /// <summary>
        /// Language changes go through the master, which decides whether to rebroadcast.
        /// </summary>
        internal void RequestAllChangeLanguage(string desiredLanguage) {
            Debug.Log("Procedure: RequestAllChangeLanguage " + desiredLanguage);
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<string>(RpcRequestAllChangeLanguage), RpcTarget.MasterClient,
                desiredLanguage);
        }

        /// <summary>
        /// The master rebroadcasts only when its own active language differs from the request, so
        /// repeating the current language sends nothing.
        /// </summary>
        [PunRPC]
        void RpcRequestAllChangeLanguage(string desiredLanguage) {
            if (_playerState.ActiveLanguage != desiredLanguage) {
                PhotonMessageManager.SendMessage(
                    _photonView, new System.Action<string>(RpcChangeLanguage), RpcTarget.AllViaServer,
                    desiredLanguage);
            }
        }

        [PunRPC]
        void RpcChangeLanguage(string desiredLanguage) {
            _playerState.CallbackHandler.ChangeLanguage(desiredLanguage);
        }
        
        
        [PunRPC]
        void RpcChangePanelState(bool visible) {
            _playerState.CallbackHandler.ChangePanelState(visible);
        }


        /// <summary>
        /// Guidance requests go through the master, which rebroadcasts only when its own guidance
        /// setting differs.
        /// </summary>
        internal void RequestAllChangeGuidanceMode(bool guidanceEnabled) {
            Debug.Log("Procedure: RequestAllChangeGuidanceMode " + guidanceEnabled);
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<bool>(RpcRequestAllChangeGuidanceMode), RpcTarget.MasterClient,
                guidanceEnabled);
        }

        [PunRPC]
        void RpcRequestAllChangeGuidanceMode(bool guidanceEnabled) {
            if (_playerState.GuidanceEnabled != guidanceEnabled) {
                PhotonMessageManager.SendMessage(
                    _photonView, new System.Action<bool>(RpcChangeGuidanceMode), RpcTarget.AllViaServer,
                    guidanceEnabled);
            }
        }

        /// <summary>
        /// Sets GuidanceRequested before applying, so the resulting Mode notification is skipped by
        /// OnPlayerStateChanged once setup is done.
        /// </summary>
        [PunRPC]
        void RpcChangeGuidanceMode(bool guidanceEnabled) {
            _playerState.GuidanceRequested.Set(true);
            _playerState.CallbackHandler.ChangeGuidanceMode(guidanceEnabled);
        }
        
        
        /// <summary>
        /// On the master, a non-null message is applied directly as a self-initiated change and a
        /// null one is ignored. A client sends its actor number with the message, so the master can
        /// reply to it alone.
        /// </summary>
        public void RequestOperationState(string networkMessageWithinitialChange) {
            if (PhotonNetwork.IsMasterClient) {
                if (networkMessageWithinitialChange is null)
                    return;
                RpcRequestOperationChange(networkMessageWithinitialChange, true);
            }
            else {
                var sender = PhotonNetwork.LocalPlayer.ActorNumber;
                PhotonMessageManager.SendMessage(
                    _photonView, new System.Action<int, string>(RpcRequestOperationState), RpcTarget.MasterClient,
                    sender, networkMessageWithinitialChange);
            }
        }

        /// <summary>
        /// The master rebuilds the requester's message with its operation state list and sends it
        /// back only to that player. A null state list sends nothing.
        /// </summary>
        [PunRPC]
        void RpcRequestOperationState(int requesterId, string requestMessageJson) {
            if (requesterId != PhotonNetwork.LocalPlayer.ActorNumber) { //Don't serialize hot spot list if you are the requester because you are already up to date
                var target = PhotonMessageManager.GetPlayerFromActorNumber(requesterId);
                var requestMessage = JsonHelper.FromJson<OperationNetworkMessage>(requestMessageJson);
                var stateMessageJson = _playerState.CallbackHandler.GetOperationStateList(requestMessage);
                Debug.Log("Constructed stateMessageJson " + stateMessageJson + " from networkMessage " + requestMessage);
                if (stateMessageJson != null) {
                    requestMessage.MessageList = stateMessageJson;
                    var messageJson = JsonHelper.ToJson(requestMessage, false);
                    PhotonMessageManager.SendMessage(
                        _photonView, new System.Action<string>(RpcSetOperationState), target,
                        messageJson);
                }
            }
            
        }
        
        /// <summary>
        /// The master applies the change directly with selfInit true. A client sends it with
        /// selfInit false and flushes at once.
        /// </summary>
        public void RequestOperationChange(string changeJson) {
            if (PhotonNetwork.IsMasterClient) {
                RpcRequestOperationChange(changeJson, true);
            }
            else {
                PhotonMessageManager.SendMessage(
                    _photonView, new System.Action<string, bool>(RpcRequestOperationChange), RpcTarget.MasterClient,
                    changeJson, false);//make sure it is sent avoiding race conditions
                SendOutgoingNetworkCommandsImmediately();
            }
        }

        /// <summary>
        /// Flushes Photon's outgoing command queue immediately instead of waiting for the next send
        /// cycle. Used after messages whose order relative to the sender's own local application
        /// matters.
        /// </summary>
        private static void SendOutgoingNetworkCommandsImmediately() {
            PhotonNetwork.SendAllOutgoingCommands();
        }

        [PunRPC]
        void RpcRequestOperationChange(string changeJson, bool selfInit) {
            Debug.Log("RpcRequestOperationChange selfInit " + selfInit + " change " + changeJson);
            var changeMessage = JsonHelper.FromJson<OperationNetworkMessage>(changeJson);
            _playerState.CallbackHandler.ApplyOperationChange(changeMessage, selfInit);
        }
        
        /// <summary>
        /// Broadcasts the operation state to everyone via the server, flushes it, then applies it
        /// locally.
        /// </summary>
        public void BroadcastAllSetOperationState(string stateJson) {
            Debug.Log("BroadcastAllSetOperationState " + stateJson);
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<string>(RpcSetOperationState), RpcTarget.AllViaServer,
                stateJson);
            SendOutgoingNetworkCommandsImmediately();
            RpcSetOperationState(stateJson);
        }
        
        /// <summary>
        /// Parses the JSON into an OperationNetworkMessage and passes it to the callback handler.
        /// </summary>
        [PunRPC]
        void RpcSetOperationState(string newState) {
            Debug.Log("RpcSetOperationState " + newState);
            var stateMessage = JsonHelper.FromJson<OperationNetworkMessage>(newState);
            _playerState.CallbackHandler.SetOperationState(stateMessage);
        }


        /// <summary>
        /// Jump requests go through the master, which rebroadcasts only when its own jump setting
        /// differs.
        /// </summary>
        internal void RequestAllChangeJumpMode(bool jumpEnabled) {
            Debug.Log("Procedure: RequestAllChangeJumpMode " + jumpEnabled);
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<bool>(RpcRequestAllChangeJumpMode), RpcTarget.MasterClient,
                jumpEnabled);
        }

        [PunRPC]
        void RpcRequestAllChangeJumpMode(bool jumpEnabled) {
            if (_playerState.JumpEnabled != jumpEnabled) {
                PhotonMessageManager.SendMessage(
                    _photonView, new System.Action<bool>(RpcChangeJumpMode), RpcTarget.AllViaServer,
                    jumpEnabled);
            }
        }

        /// <summary>
        /// Sets JumpRequested before applying, so the resulting Mode notification is skipped after
        /// setup.
        /// </summary>
        [PunRPC]
        void RpcChangeJumpMode(bool jumpEnabled) {
            _playerState.JumpRequested.Set(true);
            _playerState.CallbackHandler.ChangeJumpMode(jumpEnabled);
        }

        
        /// <summary>
        /// Acts only on a master whose Mode is valid and at least TransitioningIncoming. It
        /// broadcasts the locked player state together with the lock status read from the callback
        /// handler, flushes, and applies the same state locally.
        /// </summary>
        public void SendLockChangeIfMaster(bool locked) {

            if (PhotonNetwork.IsMasterClient && _playerState.Mode.Valid && _playerState.Mode.Value >= ProcedurePlayerMode.TransitioningIncoming) {
                var encodedTransitionState = _playerState.CallbackHandler.GetLockedPlayerState();
                var currentlyLocked = _playerState.CallbackHandler.IsLocked();
                PhotonMessageManager.SendMessage(
                    _photonView, new System.Action<string, string, bool, PlatformState.Type, string>(RpcGoToPlayerState), RpcTarget.AllViaServer,
                    encodedTransitionState, null, currentlyLocked, _latestPlatform, null);
                SendOutgoingNetworkCommandsImmediately();
                RpcGoToPlayerState(encodedTransitionState, null, currentlyLocked, _latestPlatform, null);
            }
        }
        
        /// <summary>
        /// Sends the lock request to the master with the local actor number, so any error popup
        /// reaches only the requester.
        /// </summary>
        internal void RequestSetToggleLock(bool locked) {
            Debug.Log("Procedure: RequestSetToggleLock " + locked);
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<bool, int>(RpcSetToggleLock), RpcTarget.MasterClient,
                locked, PhotonNetwork.LocalPlayer.ActorNumber);
        }
        /// <summary>
        /// If the master's mode is below TransitioningIncoming, a popup goes to the sender only.
        /// Uninitialized and TransitioningOutgoing get a "wait for loading" message; any other mode
        /// gets a generic lock or unlock failure. Otherwise the master applies the toggle through
        /// the callback handler.
        /// </summary>
        [PunRPC]
        void RpcSetToggleLock(bool locked, int sendingPlayerId) {
            if (_playerState.Mode.Value < ProcedurePlayerMode.TransitioningIncoming) {
                var errorString = _playerState.Mode.Value == ProcedurePlayerMode.Uninitialized || _playerState.Mode.Value == ProcedurePlayerMode.TransitioningOutgoing ?
                    "Please wait for loading to complete" : "Something went wrong";
                var info = _playerState.Mode.Value == ProcedurePlayerMode.Uninitialized || _playerState.Mode.Value == ProcedurePlayerMode.TransitioningOutgoing ?
                    "Wait for loading to complete before locking the procedure" :
                    $"Could not {(locked ? "lock" : "unlock")} procedure.";
                CommonSetupScript.StaticReference.MultiplayerStateManager.ShowPopup( //sender only
                    sendingPlayerId, errorString, info);
            }
            else {
                _playerState.CallbackHandler.ChangeToggleLock(locked);
            }
        }


        internal void RequestAllChangeVolume(float volume) {
            Debug.Log("Procedure: RequestAllChangeVolume " + volume);
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<float>(RpcRequestAllChangeVolume), RpcTarget.MasterClient,
                volume);
        }

        /// <summary>
        /// Unlike language, guidance and jump, volume is rebroadcast without comparing it to the
        /// master's current value.
        /// </summary>
        [PunRPC]
        void RpcRequestAllChangeVolume(float volume) {
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action<float>(RpcChangeVolume), RpcTarget.AllViaServer,
                volume);
        }

        /// <summary>
        /// Writes the volume straight into the player state rather than going through the callback
        /// handler.
        /// </summary>
        [PunRPC]
        void RpcChangeVolume(float volume) {
            _playerState.Volume.Set(volume);
        }


        /// <summary>
        /// Repeat requests are relayed through the master, which broadcasts them to every player
        /// unconditionally.
        /// </summary>
        internal void RequestAllRepeatSpeak() {
            Debug.Log("Procedure: void RequestAllRepeatSpeak()");
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action(RpcRequestAllRepeatSpeak), RpcTarget.MasterClient);
        }

        [PunRPC]
        void RpcRequestAllRepeatSpeak() {
            PhotonMessageManager.SendMessage(
                _photonView, new System.Action(RpcRepeatSpeak), RpcTarget.AllViaServer);
        }

        [PunRPC]
        void RpcRepeatSpeak()
        {
            _playerState.CallbackHandler.RepeatSpeak();
        }

        #region IInRoomCallbacks

        /// <summary>
        /// These IInRoomCallbacks members have empty bodies, so room, player and master-switch
        /// events cause no action here.
        /// </summary>
        public void OnPlayerEnteredRoom(Player newPlayer) {

        }

        public void OnPlayerLeftRoom(Player otherPlayer) {
            
        }

        public void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged) {
            
        }

        public void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps) {
            
        }

        public void OnMasterClientSwitched(Player newMasterClient) {
            
        }
        #endregion
    }
}
