using System.Collections.Generic;
using Pelberia.Common.Multiplayer;
using Photon.Pun;
using UnityEngine;

namespace Pelberia.Common.RemoteSupport
{
    /// <summary>
    /// A beacon the user places in the space: it follows the mouse (or sits in front of the camera) until placed,
    /// and a beacon of another user that is marked for destruction is deleted once its ownership reaches the local
    /// user.
    /// </summary>
    public class BeaconController : MonoBehaviour
    {
        public static readonly List<GameObject> SpawnedBeacons = new List<GameObject>();

        [SerializeField] private float _distance = 1.5f;

        private bool _attachedToMouse;
        private MultiplayerManager _destroyingManager;

        private void Awake()
        {
            SpawnedBeacons.Add(gameObject);
        }

        private void OnDestroy()
        {
            SpawnedBeacons.Remove(gameObject);
        }

        private void Update()
        {
            if (!_attachedToMouse || Camera.main == null)
            {
                return;
            }
            transform.position = Camera.main.ScreenPointToRay(Input.mousePosition).GetPoint(_distance);
            if (Input.GetMouseButtonDown(0))
            {
                _attachedToMouse = false;
            }
        }

        public Collider GetBeaconCollider()
        {
            return GetComponentInChildren<Collider>();
        }

        public void AttachToMouse()
        {
            _attachedToMouse = true;
        }

        public void PlaceInFrontOfCamera()
        {
            var camera = Camera.main;
            if (camera == null)
            {
                return;
            }
            transform.position = camera.transform.position + camera.transform.forward * _distance;
            transform.rotation = Quaternion.LookRotation(camera.transform.forward, Vector3.up);
        }

        public void MarkForDestruction(MultiplayerManager multiplayerManager)
        {
            _destroyingManager = multiplayerManager;
        }

        /// <summary>Asks for the beacon's ownership; once the local user owns it, a beacon marked for destruction goes.</summary>
        public void RequestOwnership()
        {
            var view = GetComponent<PhotonView>();
            view.TransferOwnership(PhotonNetwork.LocalPlayer);
            if (_destroyingManager != null && view.IsMine)
            {
                _destroyingManager.DeleteObject(gameObject);
            }
        }
    }
}
