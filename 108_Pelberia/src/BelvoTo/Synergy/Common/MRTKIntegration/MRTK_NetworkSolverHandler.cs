/*
 * Drives a networked tool's MRTK SolverHandler over Photon so other clients see the tool follow
 * its creator's avatar hand. Public methods send RPCs: set handedness, attach the solver to the
 * creator's left or right hand tracker with offsets, stop solver updates, or remove this component
 * on other clients. The activate handler reads _toolInLeftHand to pick the hand, so
 * SetToolHandedness should be sent before ActivateSolverHandler.
 */
using Photon.Pun;
using Pelberia.Common.Multiplayer.Avatars;
using UnityEngine;
using BelvoTo.Multiplayer.PhotonImplementation;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities.Solvers;
namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class MRTK_NetworkSolverHandler : MonoBehaviour, IPunObservable
    {
        private PhotonView _photonView;
        private SolverHandler _solverHandler;
        private PhotonMatchMaker _matchMaker;
        private bool _toolInLeftHand;
        private void Awake()
        {
            // Cached here; the public senders fetch it again if it is still null.
            _photonView = GetComponent<PhotonView>();
            _solverHandler = GetComponent<SolverHandler>();
            // The cast gives null for a non-Photon match maker, and the activate RPC then does
            // nothing.
            _matchMaker = BelvoTo.Multiplayer.MatchMakerReference.Implementation as PhotonMatchMaker;
        }
        private void OnPointerDown(MixedRealityPointerEventData eventData)
        {

        }

        [PunRPC]
        private void RPCActivateSolverHandler(Vector3 additionalOffset, Vector3 additionalRotation, int creatorActorNumber)
        {
            if(_solverHandler == null || _matchMaker == null)
            {
                return;
            }

            var matchedNetworkedPlayers = _matchMaker.GetNetworkedPlayersObjects();
            // Both start as this object, which marks a lookup that found no player or avatar.
            GameObject currentPlayerObj = gameObject;
            GameObject trackingMarker = gameObject;

            // The creator is found by Photon actor number among the matched players, then its
            // avatar's tracker for the current handedness is taken.
            if(matchedNetworkedPlayers.TryGetValue(creatorActorNumber, out currentPlayerObj))
            {
                SynergyAvatar _foundAvatar = currentPlayerObj.GetComponentInChildren<SynergyAvatar>();
                if(_foundAvatar != null)
                {
                    // Get the correct hand tracking object
                    trackingMarker =  _toolInLeftHand ? _foundAvatar.LeftHandTrackerObject : _foundAvatar.RightHandTrackerObject;
                }
            }

            // Nothing was found, so the solver keeps its previous settings.
            if(trackingMarker == gameObject)
            {
                return;
            }

            // The solver now follows the hand tracker with the sent offsets and updates every
            // frame.
            _solverHandler.TransformOverride = trackingMarker.transform;        
            _solverHandler.AdditionalOffset = additionalOffset;
            _solverHandler.AdditionalRotation = additionalRotation;
            _solverHandler.UpdateSolvers = true;
        }

        [PunRPC]
        private void RPCSetToolHandedness(bool isLeft)
        {
            _toolInLeftHand = isLeft;
        }

        [PunRPC]
        private void RPCDeactivateSolverHandler()
        {
            if (_solverHandler == null)
            {
                return;
            }

            // Only updates stop; the override transform and offsets remain until the next activate
            // replaces them.
            _solverHandler.UpdateSolvers = false;
        }

        [PunRPC]
        private void RPCDestroyThisTool()
        {
            // Destroys this component only; the GameObject and its other components stay.
            Object.Destroy(this);
        }

        /// <summary>
        /// Nothing is streamed; all state travels through the RPCs above.
        /// </summary>
        public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
        {
        }
        /// <summary>
        /// Only the owner sends. With othersOnly false the owner runs the RPC too and its solver
        /// follows its own avatar's hand, since its own actor number is sent as the creator.
        /// </summary>
        public void ActivateSolverHandler(Vector3 additionalOffset, Vector3 additionalRotation, bool othersOnly = true)
        {
            if (_photonView == null)
            {
                _photonView = GetComponent<PhotonView>();
            }
            if (_photonView != null)
            {
                if (_photonView.IsMine)
                {
                    PhotonMessageManager.SendMessage(_photonView, new System.Action<Vector3, Vector3, int>(RPCActivateSolverHandler), othersOnly == true ? RpcTarget.OthersBuffered : RpcTarget.AllBuffered, additionalOffset, additionalRotation, _photonView.OwnerActorNr);
                }
            }
        }

        /// <summary>
        /// The owner sets its own flag directly, so the RPC goes to other clients only.
        /// </summary>
        public void SetToolHandedness(bool isLeft)
        {
            if (_photonView == null)
            {
                _photonView = GetComponent<PhotonView>();
            }
            if (_photonView != null)
            {
                if (_photonView.IsMine)
                {
                    _toolInLeftHand = isLeft;
                    PhotonMessageManager.SendMessage(_photonView, new System.Action<bool>(RPCSetToolHandedness), RpcTarget.OthersBuffered, isLeft);
                }
            }
        }

        public void DeactivateSolverHandler()
        {
            if (_photonView == null)
            {
                _photonView = GetComponent<PhotonView>();
            }
            if (_photonView != null)
            {
                // Buffered and not limited to the owner; late joiners replay it after the
                // buffered activate.
                PhotonMessageManager.SendMessage(_photonView, RPCDeactivateSolverHandler, RpcTarget.OthersBuffered);
            }
        }

        /// <summary>
        /// Sent to others without buffering, so clients that join later never receive it.
        /// </summary>
        public void DestroyThisPen()
        {
            if (_photonView == null)
            {
                _photonView = GetComponent<PhotonView>();
            }

            if (_photonView != null)
            {
                PhotonMessageManager.SendMessage(_photonView, RPCDestroyThisTool, RpcTarget.Others);
            }
        }

        private void TransformOffsetsToLocalSpace(ref Vector3 cachedPosOffset, ref Vector3 cachedRotOffset, GameObject handTracker)
        {
            var handTransform = handTracker.transform;
            cachedPosOffset = handTransform.InverseTransformPoint(cachedPosOffset);
            cachedRotOffset = handTransform.InverseTransformPoint(cachedRotOffset);
        }
    }
}
