/*
 * Base for in-session menus. Initialize hooks the room-join and loading-complete events and, once
 * the user state singleton exists, subscribes to its connection state. Subclasses override the
 * empty OnJoinedRoom, OnRoomReady and OnLeftRoom hooks. OnDestroy unhooks both events through
 * _commonSetup, so it expects Initialize to have run.
 */
using System;
using UnityEngine;
using Synergy.SynergyAppState;
using Synergy.StateManager;


namespace Pelberia.Common.Setup
{
    public abstract class InSessionMenuSetup : MonoBehaviour
    {
        protected CommonSetupScript _commonSetup;

        protected SynergyUserState UserState;

        public virtual void Initialize(CommonSetupScript commonSetup)
        {
            _commonSetup = commonSetup;
            _commonSetup.MatchMaker.EventJoinRoomSucceeded += OnJoinedRoom;
            _commonSetup.ContentSystemLoaderBase.OnLoadingProcessComplete += OnRoomReady;

            SynergyStateManager.WaitForSingleton<SynergyUserState>(this, () =>
            {
                UserState = SynergyStateManager.GetSingleton<SynergyUserState>(false);

                SynergyStateManager.Subscribe<InSessionMenuSetup>(this, OnConnectionStateChanged, UserState.ConnectionState);
            });
        }

        protected virtual void OnDestroy()
        {
            _commonSetup.MatchMaker.EventJoinRoomSucceeded -= OnJoinedRoom;
            _commonSetup.ContentSystemLoaderBase.OnLoadingProcessComplete -= OnRoomReady;
            SynergyStateManager.ClearAllSubscriptions<InSessionMenuSetup>(this);
        }

        protected virtual void OnLeftRoom()
        {
        }

        protected virtual void OnJoinedRoom()
        {
        }

        protected virtual void OnRoomReady()
        {
        }

        /// <summary>
        /// Last seen connection state; it starts at Unknown.
        /// </summary>
        private SynergyUserState.NetworkState _currentNetworkState = SynergyUserState.NetworkState.Unknown;

        private void OnConnectionStateChanged()
        {
            // OnLeftRoom fires only on a change away from Connected: Connected followed by
            // Disconnected calls it, while Unknown followed by Disconnected does not.
            if (UserState.ConnectionState.Value != SynergyUserState.NetworkState.Connected &&
                _currentNetworkState == SynergyUserState.NetworkState.Connected)
            {
                OnLeftRoom();
            }
            _currentNetworkState = UserState.ConnectionState.Value;
        }
    }
}
