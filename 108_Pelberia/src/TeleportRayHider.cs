/*
 * Turns off the teleport arc on this object when the procedure manager switches to edit-only mode
 * or when the matchmaker reports leaving the room. Start awaits the user and procedure states,
 * then subscribes Setup to login changes and ProcedureEditModeChanged to edit-mode changes. Setup
 * caches the Teleport component and hooks the room-left event once login reaches RoomReady. Until
 * then the edit-mode handler has no teleport to act on.
 */
using Pelberia.Common.Procedures;
using Synergy.StateManager;
using UnityEngine;
using BelvoTo.Multiplayer;
using BelvoTo.XRCore.Teleport;
using Synergy.SynergyAppState;
public class TeleportRayHider : MonoBehaviour
{
    private Teleport _teleport;
    private ProcedureManagerState _pbManager;
    private SynergyUserState _userState;
    private IMatchMaker _matchMaker;
    async void Start()
    {
        _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
        _pbManager = await SynergyStateManager.GetSingletonAsync<ProcedureManagerState>(this);

        SynergyStateManager.Subscribe<TeleportRayHider>(this, Setup, _userState.UserLoginState);
        SynergyStateManager.Subscribe<TeleportRayHider>(this, ProcedureEditModeChanged,_pbManager.ProcedureEditMode);

    }
    private void Setup()
    {
        if (_userState.UserLoginState.Value >= SynergyUserState.LoginState.RoomReady)
        {
            _teleport = transform.GetComponent<Teleport>();
            _matchMaker = MatchMakerReference.Implementation;
            if (_matchMaker != null)
            {
                // Removing the handler before adding it keeps a single handler when Setup runs on
                // repeated login changes.
                _matchMaker.EventLeftRoom -= LeftRoom;
                _matchMaker.EventLeftRoom += LeftRoom;
            }
        }
    }
    private void OnDestroy()
    {
        if (_matchMaker != null)
        {
            _matchMaker.EventLeftRoom -= LeftRoom;
        }     
        // Drops both state subscriptions made in Start.
        SynergyStateManager.ClearAllSubscriptions<TeleportRayHider>(this);

    }

    private void ProcedureEditModeChanged()
    {
        // Returns early until Setup has found the Teleport component.
        if (_pbManager == null || _teleport == null) return;
        if (_pbManager.ProcedureEditMode?.Value == ProcedureManagerState.EditMode.EditOnly)
        {
            _teleport.DeactivateTeleportArc();
        } 
    }

    private void LeftRoom()
    {
        if (_teleport != null)
        {
            _teleport.DeactivateTeleportArc();
        }
    }
}
