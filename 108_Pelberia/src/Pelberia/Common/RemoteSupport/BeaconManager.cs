/*
 * Spawns remote-support beacons of four kinds from wrist-menu events and clears them, creating
 * networked or local objects depending on whether a multiplayer session is running. Init must
 * supply the MultiplayerManager before any button is used, and wrist-menu events are wired in
 * through AddBeaconFunctions and RemoveBeaconFunctions. Standard, arrow and circle beacons get a
 * colour from MultiplayerColorManager and are then placed according to the platform. An attention
 * beacon skips colouring and placement and runs its own behaviour instead, and only one may run at
 * a time.
 */
using System;
using Photon.Pun;
using Pelberia.Common.Multiplayer;
using Pelberia.Common.Setup;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.Synergy.Shared.UI;
using BelvoTo.Synergy.Shared.WristMenu;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;
using BelvoTo.Utilities.Extensions;

namespace Pelberia.Common.RemoteSupport
{
    public class BeaconManager : MonoSingleton<BeaconManager>
    {
        public enum BeaconType
        {
            Standard,
            Arrow,
            Circle,
            Attention
        }
        
        [SerializeField] private GameObject _standardBeaconPrefab;
        [SerializeField] private GameObject _arrowBeaconPrefab;
        [SerializeField] private GameObject _circleBeaconPrefab;
        [SerializeField] private GameObject _drawAttentionBeaconPrefab;
        
        private MultiplayerManager _multiplayerManager;
        private PlatformState _platformState;
        /// <summary>
        /// Set while an attention ping is running, so repeated presses spawn nothing; it is cleared
        /// by AttentionBeaconFinished or by any content space load or unload.
        /// </summary>
        private bool _attentionPingInProgress; 

        private async void Awake()
        {
            ContentSpaceManager.Instance.ContentSpaceLoaded += ContentSpaceLoaded;
            // Unloading uses the same handler as loading, so both clear the attention flag.
            ContentSpaceManager.Instance.ContentSpaceUnloaded += ContentSpaceLoaded;
            // Until this completes, _platformState is null and spawned beacons take the non-iOS
            // placement.
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
        }

        private void ContentSpaceLoaded(ContentSpace obj)
        {
            _attentionPingInProgress = false;
        }

        /// <summary>
        /// Must run before any beacon is spawned or deleted, since those paths use
        /// _multiplayerManager without a check.
        /// </summary>
        internal void Init(CommonSetupScript commonSetupScript)
        {
            _multiplayerManager = commonSetupScript.MultiplayerManager;
        }

        public override void OnDestroy()
        {
            base.OnDestroy();
            if (ContentSpaceManager.SafeInstance != null)
            {
                ContentSpaceManager.SafeInstance.ContentSpaceLoaded -= ContentSpaceLoaded;
                ContentSpaceManager.SafeInstance.ContentSpaceUnloaded -= ContentSpaceLoaded;
            }
            SynergyStateManager.ClearAllSubscriptions(this);
        }

        /// <summary>
        /// Each call adds the handlers again, so calls should pair one-to-one with
        /// RemoveBeaconFunctions.
        /// </summary>
        public void AddBeaconFunctions(WristMenuFunctions functions)
        {
            Debug.Log($"AddBeaconFunctions {this.GetInstanceID()}");
            functions.OnBeaconStandardEvent += OnStandardBeaconButtonClicked;
            functions.OnBeaconArrowEvent += OnArrowButtonClicked;
            functions.OnBeaconCircleEvent += OnCircleButtonClicked;
            functions.OnBeaconDeleteAllEvent += OnDeleteAllButtonClicked;
            functions.OnAttentionPing += OnAttentionBeaconButtonClicked;
        }

        public void RemoveBeaconFunctions(WristMenuFunctions functions)
        {
            functions.OnBeaconStandardEvent -= OnStandardBeaconButtonClicked;
            functions.OnBeaconArrowEvent -= OnArrowButtonClicked;
            functions.OnBeaconCircleEvent -= OnCircleButtonClicked;
            functions.OnBeaconDeleteAllEvent -= OnDeleteAllButtonClicked;
            functions.OnAttentionPing -= OnAttentionBeaconButtonClicked;
        }

        private void OnStandardBeaconButtonClicked(WristButton wristButton)
        {
            Debug.Log("OnStandardBeaconButtonClicked");
            OnSpawnBeacon(BeaconType.Standard);
        }

        private void OnCircleButtonClicked(WristButton wristButton)
        {
            OnSpawnBeacon(BeaconType.Circle);
        }

        private void OnArrowButtonClicked(WristButton wristButton)
        {
            OnSpawnBeacon(BeaconType.Arrow);
        }

        public void OnAttentionBeaconButtonClicked()
        {
            if (!_attentionPingInProgress)
            {
                _attentionPingInProgress = true;
                OnSpawnBeacon(BeaconType.Attention);
            }
        }

        private void OnDeleteAllButtonClicked(WristButton wristButton)
        {
            DestroyAll();
        }

        private void DestroyAll()
        {
            // A snapshot is iterated so the loop is unaffected by changes to SpawnedBeacons while
            // beacons are being removed.
            var objectsToDestroy = BeaconController.SpawnedBeacons.ToArray();

            if (_multiplayerManager.InSession())
            {
                foreach (var obj in objectsToDestroy)
                {
                    var photonView = obj.GetComponent<PhotonView>();
                    var controller = obj.GetComponent<BeaconController>();

                    // A beacon owned by another player is not deleted here; it is marked for
                    // destruction with the multiplayer manager and ownership is requested. Only
                    // beacons this client owns are deleted directly.
                    if (photonView.Owner != PhotonNetwork.LocalPlayer)
                    {
                        controller.MarkForDestruction(_multiplayerManager);
                        controller.RequestOwnership();
                    }
                    else
                    {
                        _multiplayerManager.DeleteObject(obj);
                    }
                }
            }
            else
            {
                foreach (var obj in objectsToDestroy)
                {
                    Destroy(obj);
                }
            }
        }

        private void OnSpawnBeacon(BeaconType beaconType)
        {
            GameObject prefabToInstantiate;
            switch (beaconType)
            {
                case BeaconType.Standard:
                    prefabToInstantiate = _standardBeaconPrefab;
                    break;
                case BeaconType.Arrow:
                    {
                        prefabToInstantiate = _arrowBeaconPrefab;
                    }
                    break;
                case BeaconType.Circle:
                    {
                        prefabToInstantiate = _circleBeaconPrefab;
                    }
                    break;
                case BeaconType.Attention:
                    {
                        prefabToInstantiate = _drawAttentionBeaconPrefab;
                    }
                    break;
                default:
                    Debug.LogError($"RemoteAssistBeaconManager: Unhandled beacon type '{beaconType}'");
                    return;
            }

            GameObject beaconObject;
            // In a session the prefab is spawned through Photon by name, so it must be available
            // to Photon under that name; outside a session it is a plain local instance.
            if (_multiplayerManager.InSession())
            {
                beaconObject = PhotonNetwork.Instantiate(prefabToInstantiate.name, Vector3.zero, Quaternion.identity);
            }
            else
            {
                beaconObject = Instantiate(prefabToInstantiate, Vector3.zero, Quaternion.identity);
            }
            
            if (beaconType == BeaconType.Attention)
            {
                var attentionBeaconController = beaconObject.GetComponent<AttentionPingController>();
                // Attention beacons report back through AttentionBeaconFinished and skip the
                // colour and placement steps below.
                attentionBeaconController?.RunLocalBehaviour(AttentionBeaconFinished);
                return;
            }
            
            BeaconController beaconController = beaconObject.GetComponent<BeaconController>();
            beaconController.enabled = true;
            BeaconColorController colorController = beaconObject.GetComponent<BeaconColorController>();
            Color color = MultiplayerColorManager.Instance.GetUniqueColor();
            colorController.SetColor(color);

            // On iOS, the VR sub-state places the beacon at a valid world position based on its
            // collider bounds, and other sub-states place it in front of the camera; every other
            // platform attaches it to the mouse.
            if (_platformState != null && _platformState.IsIOS)
            {
                if (_platformState.PlatformSubState.Value == PlatformState.SubState.Vr)
                {
                    beaconObject.SetValidObjectWorldspacePosition(1, beaconController.GetBeaconCollider().bounds);
                }
                else
                {
                    beaconController.PlaceInFrontOfCamera();
                }
            }
            else
            {
                beaconController.AttachToMouse();
            }
        }

        private void AttentionBeaconFinished(GameObject beacon)
        {
            // The flag is cleared before the beacon is destroyed, so a new attention ping can
            // start; the beacon is removed through its PhotonView.
            _attentionPingInProgress = false;
            PhotonNetwork.Destroy(beacon.GetComponent<PhotonView>());
        }
    }
}
