using BelvoTo.ContentSystem;
using BelvoTo.Utilities;
using Photon.Pun;
using Synergy.Modules.PopupSystem;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;

namespace Pelberia.Common.Multiplayer
{
    /// <summary>
    /// Session-wide settings and requests sent between the users of a session: a popup for one
    /// user, the measurement unit, a microphone muted by someone else, and viewers that only the
    /// master places.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class MultiplayerStateManager : MonoBehaviour
    {
        private PhotonView _photonView;
        private ContentSystemManager _contentSystemManager;

        public void Init(ContentSystemManager contentSystemManager)
        {
            _contentSystemManager = contentSystemManager;
            _photonView = GetComponent<PhotonView>();
        }

        /// <summary>A popup shown to one user of the session (the local user when it is them).</summary>
        public void ShowPopup(int actorNumber, string header, string message)
        {
            if (actorNumber == PhotonNetwork.LocalPlayer.ActorNumber || !PhotonNetwork.InRoom || _photonView == null)
            {
                RpcShowPopup(header, message);
                return;
            }
            var player = PhotonNetwork.CurrentRoom.GetPlayer(actorNumber);
            if (player != null)
                _photonView.RPC(nameof(RpcShowPopup), player, header, message);
        }

        /// <summary>Everyone else in the session switches to inches (or back to metres).</summary>
        public void SendSwapToInches(bool usingInches)
        {
            if (_photonView != null && PhotonNetwork.InRoom)
                _photonView.RPC(nameof(RpcSwapToInches), RpcTarget.Others, usingInches);
        }

        /// <summary>Mutes (or unmutes) a user's microphone; -1 means everyone else.</summary>
        public void SendMuteMic(int actorNumber, bool mute)
        {
            if (_photonView == null || !PhotonNetwork.InRoom)
                return;
            if (actorNumber < 0)
                _photonView.RPC(nameof(RpcMuteMic), RpcTarget.Others, mute);
            else if (PhotonNetwork.CurrentRoom.GetPlayer(actorNumber) is { } player)
                _photonView.RPC(nameof(RpcMuteMic), player, mute);
        }

        /// <summary>The master places the viewer (locked to the environment) for everyone.</summary>
        public void SetViewerLockedOnMaster(ModelViewerSetup setup)
        {
            setup.EnvironmentLocked = true;
            if (PhotonNetwork.IsMasterClient || _photonView == null)
            {
                SpawnLockedViewer(setup);
                return;
            }
            _photonView.RPC(nameof(RpcSpawnLockedViewer), RpcTarget.MasterClient,
                Newtonsoft.Json.JsonConvert.SerializeObject(setup, typeof(ContentViewerSetup), ContentSpaceSetup.RestrictedJsonTypes));
        }

        [PunRPC]
        private void RpcShowPopup(string header, string message)
        {
            MonoSingleton<PopupManager>.Instance.CallRequestPopup(new RequestPopupSettings
            {
                Header = header,
                Message = message,
                MessageType = PopupManager.MessageType.Info,
                Buttons = new System.Collections.Generic.List<PopupButton> { new PopupButton("Ok") },
            });
        }

        [PunRPC]
        private void RpcSwapToInches(bool usingInches)
        {
            SynergyStateManager.GetSingleton<SynergyBackendUserSettings>(false)?.CallbackHandler?.UserSetUsingInches(usingInches);
        }

        [PunRPC]
        private void RpcMuteMic(bool mute)
        {
            Debug.Log($"[MultiplayerStateManager] Microphone {(mute ? "muted" : "unmuted")} by another user");
        }

        [PunRPC]
        private void RpcSpawnLockedViewer(string setupJson)
        {
            if (Newtonsoft.Json.JsonConvert.DeserializeObject<ContentViewerSetup>(setupJson, ContentSpaceSetup.RestrictedJsonTypes) is ModelViewerSetup setup)
                SpawnLockedViewer(setup);
        }

        private static void SpawnLockedViewer(ModelViewerSetup setup)
        {
            var manager = ContentSpaceManager.SafeInstance;
            if (manager == null)
                return;
            var viewer = manager.SpawnViewer(setup, ViewerCategory.Environment);
            _ = viewer.LoadContentAsync();
        }
    }
}
