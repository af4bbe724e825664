/*
 * Lets a wrist-menu button spawn one attention beacon at a time. The button handler sets a busy
 * flag and instantiates the beacon prefab, over Photon when a multiplayer session is active and
 * locally otherwise. It then hands the beacon's controller a callback that clears the flag and
 * destroys the beacon. Loading or unloading a content space also clears the flag. Init must supply
 * the multiplayer manager before the first press, and wrist menus are wired in and out through the
 * Add and Remove methods.
 */
using Photon.Pun;
using UnityEngine;
using BelvoTo.ContentSystem;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Setup;
using BelvoTo.Synergy.Shared.WristMenu;
using BelvoTo.Utilities;

namespace Pelberia.Common.RemoteSupport
{
    public class AttentionPingManager : MonoSingleton<AttentionPingManager>
    {
        [SerializeField] private GameObject _drawAttentionBeaconPrefab;

        private MultiplayerManager _multiplayerManager;
        /// <summary>
        /// Guards against overlapping pings; it is set on click and cleared when the beacon reports
        /// finished or a content space changes.
        /// </summary>
        private bool _attentionPingInProgress = false;

        void Awake()
        {
            MonoSingleton<ContentSpaceManager>.Instance.ContentSpaceLoaded += ContentSpaceLoaded;
            // Both events share one handler, so unloading a content space also releases a ping
            // that never reported finished.
            MonoSingleton<ContentSpaceManager>.Instance.ContentSpaceUnloaded += ContentSpaceLoaded;
        }

        private void ContentSpaceLoaded(ContentSpace obj)
        {
            _attentionPingInProgress = false;
        }

        internal void Init(CommonSetupScript commonSetupScript)
        {
            _multiplayerManager = commonSetupScript.MultiplayerManager;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if(MonoSingleton<ContentSpaceManager>.SafeInstance != null)
            {
                MonoSingleton<ContentSpaceManager>.SafeInstance.ContentSpaceLoaded -= ContentSpaceLoaded;
                MonoSingleton<ContentSpaceManager>.SafeInstance.ContentSpaceUnloaded -= ContentSpaceLoaded;
            }
            Synergy.StateManager.SynergyStateManager.ClearAllSubscriptions<AttentionPingManager>(this);
        }

        public void AddAttentionPingFunctions(WristMenuFunctions functions)
        {
            functions.OnAttentionPing += OnAttentionPingButtonClicked;
        }

        public void RemoveAttentionPingFunctions(WristMenuFunctions functions)
        {
            functions.OnAttentionPing -= OnAttentionPingButtonClicked;
        }

        private void OnAttentionPingButtonClicked()
        {
            // Clicks while a beacon is still active are ignored.
            if (_attentionPingInProgress)
            {
                return;
            }
            _attentionPingInProgress = true;

            SpawnAttentionPingBeacon();
        }

        private void SpawnAttentionPingBeacon()
        {
            GameObject beaconGo;
            if (_multiplayerManager.InSession())
            {
                // Photon resolves the prefab by its name, so the serialized prefab's name must
                // match one Photon can load.
                beaconGo = PhotonNetwork.Instantiate(_drawAttentionBeaconPrefab.name, Vector3.zero, Quaternion.identity);
            }
            else
            {
                beaconGo = Instantiate(_drawAttentionBeaconPrefab, Vector3.zero, Quaternion.identity);
            }

            // If the beacon has no AttentionPingController, no callback is registered and the flag
            // stays set until the next content space load or unload.
            beaconGo.GetComponent<AttentionPingController>()?.RunLocalBehaviour(AttentionPingFinished);
        }

        private void AttentionPingFinished(GameObject beacon)
        {
            _attentionPingInProgress = false;
            PhotonNetwork.Destroy(beacon.GetComponent<PhotonView>());
        }
    }
}
