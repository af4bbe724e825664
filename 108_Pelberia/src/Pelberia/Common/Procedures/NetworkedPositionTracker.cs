/*
 * Binds a local GameObject to this object's PhotonTransformController, finding the GameObject
 * through NetworkRegistry by a string key. When Photon instantiates it, the tracker reads the key
 * and the requesting actor from the instantiation data, registers itself, and asks the registry to
 * resolve the key. The object it resolves becomes the controller's ControlledTransform. A
 * DestroyCallback on that object releases tracking when the object dies. Ownership changes that
 * involve the local player are passed to the object's ObjectInteractionHelper.
 */
using Microsoft.MixedReality.Toolkit;
using Photon.Pun;
using Photon.Realtime;
using Pelberia.Common.Multiplayer;
using UnityEngine;
using BelvoTo.Multiplayer.PhotonImplementation;

namespace Pelberia.Common.Procedures
{
	public class NetworkedPositionTracker : MonoBehaviour, IPunInstantiateMagicCallback, IPunOwnershipCallbacks
	{
		private PhotonView _photonView;
		private string _key;
		private GameObject _handledObject;
		private PhotonTransformController _controller;
		public PhotonTransformController PhotonTransformController => _controller;
		public GameObject HandledObject => _handledObject;
		private void Awake()
		{
			_photonView = GetComponent<PhotonView>();
			_controller = GetComponent<PhotonTransformController>();
		}

		public void OnPhotonInstantiate(PhotonMessageInfo info)
		{
			string target = _photonView.InstantiationData[0] as string;
			_key = target;
			Debug.Log($@"OnPhotonInstantiate {_key} photon ID {_photonView.ViewID}");
			// Registering before mapping lets others find the tracker by key even while its lookup
			// is still queued for a mapper that has not registered.
			NetworkRegistry.RegisterTracker(_key, this);
			NetworkRegistry.MapToObject(_key, OnMappedObjectFound);

			// Needed so the IPunOwnershipCallbacks methods below get called. OnDestroy undoes it.
			PhotonNetwork.AddCallbackTarget(this);

			int localPlayerID = PhotonNetwork.LocalPlayer.ActorNumber;
			int? requestingPlayer = _photonView.InstantiationData[1] as int?;
			if(requestingPlayer != null)
			{
				// Every client records the requester as holder, but only the requesting client
				// asks for ownership.
				_controller.HolderClientIDControl.SetHolderClientID(requestingPlayer.Value);
				if(requestingPlayer.Value == localPlayerID)
				{
					TakeOwnerShip();
				}
			}
		}

		public void OnDestroy()
		{	
			Debug.Log($@"OnDestroy {_key}");
			PhotonNetwork.RemoveCallbackTarget(this);
			NetworkRegistry.UnRegisterTracker(_key);
			_handledObject?.GetComponent<DestroyCallback>()?.Unsubscribe(HandledObjectDestroyed);
			// Clearing the key makes any later OnMappedObjectFound call fail the key check and be
			// ignored.
			_key = null;
		}

		private void OnMappedObjectFound(string key, GameObject mapObject)
		{
			// Ignores callbacks for another key, callbacks arriving after destruction, and
			// callbacks with no object.
			if(key != _key || mapObject == null)
			{
				return;
			}
			Debug.Log($@"OnMappedObjectFound {mapObject.name} : {mapObject.GetInstanceID()}");
			_handledObject = mapObject;
			_handledObject.EnsureComponent<DestroyCallback>().Subscribe(HandledObjectDestroyed);
			_controller.ControlledTransform = mapObject.transform;
		}

		private void HandledObjectDestroyed(DestroyCallback dc)
		{
			Debug.Log($@"HandledObjectDestroyed {_key} : {_handledObject.GetInstanceID()}");
			_handledObject = null;
			if(_controller != null)
			{
				_controller.ControlledTransform = null;
			}
			// Removes this tracker from the registry, then either destroys it if it is owned
			// locally or detaches it from the object.
			NetworkRegistry.Instance.ReleaseTracking(_key);
		}

		internal void TakeOwnerShip()
		{
			// When this client already owns the view, no transfer request is sent.
			if(_photonView.Owner == PhotonNetwork.LocalPlayer)
			{
				return;
			}
			Debug.Log($@"Trying to take ownership of {_key}");
			_photonView.TransferOwnership(PhotonNetwork.LocalPlayer);
		}

		public void OwnerChange(Player newOwner, Player previousOwner)
		{
			Debug.Log($@"OnOwnerChange {previousOwner.ActorNumber} to {newOwner.ActorNumber}");
			Player localPlayer = PhotonNetwork.LocalPlayer;
			// Acts only on a real change that involves the local player. The first argument tells
			// the helper whether this client gained ownership.
			if (newOwner != previousOwner)
			{
				if (newOwner == localPlayer || previousOwner == localPlayer)
				{
					if (_handledObject != null)
					{
						ObjectInteractionHelper helper = _handledObject.GetComponent<ObjectInteractionHelper>();
						if (helper != null)
						{
							helper.ChangedOwner(newOwner == localPlayer, false);
						}
					}
					else
					{
						Debug.Log($@"No handledobject");
					}
				}
			}
		}

		public void OnOwnershipRequest(PhotonView targetView, Player requestingPlayer)
		{
		}

		public void OnOwnershipTransfered(PhotonView targetView, Player previousOwner)
		{
			// Photon raises these callbacks for every view, so only events for this tracker's own
			// view are handled.
			if(targetView == _photonView)
			{
				OwnerChange(targetView.Owner, previousOwner);
			}
		}

		public void OnOwnershipTransferFailed(PhotonView targetView, Player senderOfFailedRequest)
		{
			if (targetView == _photonView)
			{
				Debug.LogWarning($@"Failed to transfer ownership to {senderOfFailedRequest.ActorNumber}");
			}
		}

		public void IgnoreAllFurtherNetworkInput()
		{
			_handledObject = null;
			if(_controller != null)
			{
				_controller.ControlledTransform = null;
			}
		}
	}
}
