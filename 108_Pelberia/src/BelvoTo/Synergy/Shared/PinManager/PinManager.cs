/*
 * Looks up a PIN through the storage backend, keeps the outcome in a published pin state holder
 * and uses a valid result to join or start a content space session. Init stores the storage
 * manager and starts setup without awaiting it. Setup publishes the pin state, fetches the
 * session, preview info and user state singletons, then subscribes to connection changes. SendPin
 * marks the status Pending, then records Valid with the response or Invalid with the error.
 * JoinSpaceFromPinResponse acts only on a Valid result, and any failure on the join path resets
 * the state to Idle.
 */
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using BelvoTo.InternalBackend;
using BelvoTo.ContentSystem;
using BelvoTo.Multiplayer;

namespace BelvoTo.Synergy.Shared.PinManager
{
    public class PinManager : MonoBehaviour, PinStateHolder.ICallbackHandler
    {
        private PinStateHolder _pinState;
        
        private SynergySessionState _sessionState;

        private SpacePreviewInfoState _previewInfoState;

        private SynergyUserState _userState;
        
        // Service references
        private StorageManager _storageManager;

        /// <summary>
        /// Setup is not awaited. The pin state exists once Init returns because it is created
        /// before the first await, but the session, preview and user state fields stay null until
        /// their lookups finish.
        /// </summary>
        public void Init(StorageManager storageManager) {
            _storageManager = storageManager;
            InitializeStateHolders();
        }

        private void OnDestroy()
        {
            // Removes every subscription owned by this instance, including the connection-state
            // subscription.
            SynergyStateManager.ClearAllSubscriptions<PinManager>(this);
        }

        private async Task InitializeStateHolders()
        {
            _pinState = new PinStateHolder{ CallbackHandler = this };
            _pinState.Publish();
            
            _sessionState = await SynergyStateManager.GetSingletonAsync<SynergySessionState>(this);
            
            _previewInfoState = await SynergyStateManager.GetSingletonAsync<SpacePreviewInfoState>(this);

            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            // The subscription starts only after all three lookups have finished, so connection
            // changes before that point are not handled.
            SynergyStateManager.Subscribe<PinManager>(this, OnConnectionStateChanged, _userState.ConnectionState);
        }
        
        private void OnConnectionStateChanged()
        {
            var networkState = _userState.ConnectionState.Value;
            // Losing the room clears a Valid PIN so it can no longer be used to join. Pending and
            // Invalid statuses are left unchanged.
            if (networkState == SynergyUserState.NetworkState.Disconnected ||
                networkState < SynergyUserState.NetworkState.JoinedRoom) {
                
                if (_pinState.PinResponseStatus.Value == PinResponseStatus.Valid) {
                    ResetPinResponseAndStatus();
                }
            }
        }

        public async void SendPin(string pin)
        {
            // Pending is set before the request is sent, so observers can see that a lookup is in
            // progress.
            _pinState.PinResponseStatus.Set(PinResponseStatus.Pending, false);

            var (response, error) = await _storageManager.GetPinResponse(pin);
            EvaluatePinResponse(response, error);
        }
        
        private void EvaluatePinResponse(PinResponse pinResponse, SynergyHttpError error)
        {
            // A null response counts as a failure even when there is no error, and in that case
            // PinResponseError is set to null.
            if (error != null || pinResponse == null)
            {
                // Failure
                SynergyStateManager.CallbackAsOne(() =>
                {
                    SetPinResponseStatus(PinResponseStatus.Invalid);
                    SetPinResponse(null);
                    SetPinResponseError(error);
                });
            }
            else
            {
                // Success
                SynergyStateManager.CallbackAsOne(() =>
                {
                    SetPinResponseStatus(PinResponseStatus.Valid);
                    SetPinResponse(pinResponse);
                    SetPinResponseError(null);
                });
            }
        }

        public async void JoinSpaceFromPinResponse()
        {
            // A call made while the status is not Valid resets the state, so a Pending lookup is
            // discarded and its status returns to Idle.
            if (_pinState.PinResponseStatus.Value != PinResponseStatus.Valid)
            {
                ResetPinResponseAndStatus();
                return;
            }

            try
            {
                await TryJoinSpaceFromPinResponse(_pinState.PinResponse.Value);
            }
            catch (System.Exception e)
            {
                Debug.LogException(e);
                ResetPinResponseAndStatus();
            }
        }

        private async Task TryJoinSpaceFromPinResponse(PinResponse pinResponse)
        {
            var (fileInfo, error) = await _previewInfoState.CallbackHandler.GetFileInfoFromSpaceId(pinResponse.SpaceId);
            
            // If there is an error or no file info, the code skips to the reset at the end of the
            // method.
            if (error == null && fileInfo != null) {

                // A non-empty MultiuserTrainingId selects the multiuser path, and later it decides
                // whether session properties are passed.
                var isMultiuserSession = !string.IsNullOrEmpty(pinResponse.MultiuserTrainingId);
                if (isMultiuserSession) {
                    // If the session is multiuser training, look for a live session in the matchMaker.
                    // If there is one, join that. Otherwise, start a new "training" space
                    IMatchMaker matchMaker = global::Pelberia.Common.Setup.CommonSetupScript.StaticReference.MatchMaker;

                    // Check if room is running
                    System.Threading.Tasks.Task sessionsUpdated = BelvoTo.Utilities.TaskUtil.WaitForCondition(
                        () => matchMaker.DidUpdateSessions, 0);

                    // Waits until the matchmaker reports that its session list has been updated,
                    // so the room list read next is current.
                    await sessionsUpdated;

                    var session = CMDLineParamManager.GetMultiuserTrainingSession(
                        matchMaker.GetLatestRoomList().ToList(), 
                        pinResponse.MultiuserTrainingId, null);
                    
                    // When no live room matches the training id, control falls through and a new
                    // session is started instead.
                    if (session.HasValue) {
                        Debug.Log($"[PinManager] Multiuser training - found live session to join");
                        var roomEntry = session.Value;
                        // The join is started and this method returns at once. The status stays
                        // Valid unless the failure callback runs, which logs and then resets.
                        _sessionState.CallbackHandler.JoinLiveContentSpaceSession(
                            roomEntry.Name,
                            roomEntry.MaxPlayers, 
                            roomEntry.CurrentPlayers,
                            roomEntry.Refreshed,
                            pinResponse.MultiuserTrainingId,
                            roomEntry.LobbyProperties,
                            () =>
                            {
                                Debug.LogError($"Failed to join training session");
                                ResetPinResponseAndStatus();
                            }
                        );     
                        return;
                    }
                }
                
                // Missing title and id become empty strings. For example, a PIN with no
                // MultiuserTrainingId starts a session with "" as the id and null properties,
                // while a training PIN passes its id under "TrainingSpaceMultiuserId".
                _sessionState.CallbackHandler.StartExistingContentSpaceSession(
                    fileInfo, 
                    fileInfo.MetaData.Title ?? "", 
                    pinResponse.MultiuserTrainingId ?? "",
                    25,
                    false,
                    isMultiuserSession ?
                        new()
                        {
                            {"TrainingSpaceMultiuserId", pinResponse.MultiuserTrainingId}
                        } : null);
                return;
            }
            
            // Reached only when the file info lookup failed.
            ResetPinResponseAndStatus();
        }
        
        
        private void SetPinResponse(PinResponse response)
        {
            _pinState.PinResponse.Set(response, false);
        }

        private void SetPinResponseError(SynergyHttpError error)
        {
            _pinState.PinResponseError.Set(error, false);
        }

        private void SetPinResponseStatus(PinResponseStatus status)
        {
            _pinState.PinResponseStatus.Set(status, false);
        }

        /// <summary>
        /// The response and error are cleared before the status changes to Idle, so by the time the
        /// status is Idle both are already null.
        /// </summary>
        private void ResetPinResponseAndStatus()
        {
            SetPinResponse(null);
            SetPinResponseError(null);
            SetPinResponseStatus(PinResponseStatus.Idle);
        }
    }
}
