/*
 * Keeps a process-wide registry that turns string keys into local GameObjects, plus the networked
 * position trackers stored under the same keys. A lookup key is split at the first separator. The
 * head picks a registered INetworkObjectMapper and the rest goes to that mapper. Lookups whose
 * mapper has not registered yet are queued and replayed when Register is called for that head.
 * Trackers are asked for through RequestTracking, spawned as room objects by the master client,
 * and add themselves back through RegisterTracker.
 */
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.UI;
using Photon.Pun;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using UnityEngine;
using UnityEngine.UI;
using BelvoTo.Multiplayer.PhotonImplementation;

namespace Pelberia.Common.Procedures
{
	/// <summary>
	/// Implements a distributed dictionary registry that maps network ids to existing objects.
	/// Enables networking of references to local objects.
	///
	/// It works much like a distributed address space that exists across multiple machines.
	/// We give out references to all clients to object that can be found somewhere in the network instead of giving them a direct reference to the object.
	/// The class will take care of looking up the concrete loval object when we need it.
	///
	/// It is the job of the class that has the original reference to "announce and manage" the reference and give it out to other clients
	///
	/// <see cref="INetworkObjectMapper"/>
	/// </summary> 
	public class NetworkRegistry : MonoBehaviour
	{
		public static NetworkRegistry Instance { get; internal set; }

		public const string Separator = ":";

		/// <summary>
		/// Maps mapper head keys to mappers. Cleared whenever the connection state leaves
		/// Connected.
		/// </summary>
		private static Dictionary<string, INetworkObjectMapper> _mapperDictionary = new Dictionary<string, INetworkObjectMapper>();
		/// <summary>
		/// Queued lookups per mapper head key, each holding the full lookup key and the caller's
		/// callback, waiting until that mapper registers.
		/// </summary>
		private static Dictionary<string, List<(string, Action<string, GameObject>)>> _waitingDictionary = new Dictionary<string, List<(string, Action<string, GameObject>)>>();

		private static Dictionary<string, NetworkedPositionTracker> _liveTrackers = new Dictionary<string, NetworkedPositionTracker>();

		private const string _trackerPrefabName = @"NetworkedPositionTracker";

		private SynergyUserState _userState;

		private PhotonView _photonView;

		/// <summary>
		/// Instance is set before the await, so it is available at once. The connection-state
		/// subscription starts only after the user state singleton has been obtained.
		/// </summary>
		private async void Awake()
		{
			Instance = this;
			_photonView = GetComponent<PhotonView>();
			_userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);

			SynergyStateManager.Subscribe<NetworkRegistry>(this, OnNetworkStateChanged, _userState.ConnectionState);
		}

		private void OnNetworkStateChanged()
		{
			// Any state other than Connected drops every mapper and pending lookup, so mappers
			// from an earlier session are not used after reconnecting.
			if(_userState.ConnectionState.Value != SynergyUserState.NetworkState.Connected)
			{
				_mapperDictionary.Clear();
				_waitingDictionary.Clear();
			}
		}

		private void OnDestroy()
		{
			SynergyStateManager.ClearAllSubscriptions<NetworkRegistry>(this);
		}

		public static void Register(INetworkObjectMapper mapper, string id)
		{
			// The mapper is stored before the queue is replayed, so each replayed MapToObject
			// finds it directly instead of queueing again into the list being enumerated.
			// Registering the same id twice replaces the earlier mapper.
			_mapperDictionary[id] = mapper;
			if (_waitingDictionary.TryGetValue(id, out List<(string, Action<string, GameObject>)>? mapList))
			{
				foreach (var map in mapList)
				{
					MapToObject(map.Item1, map.Item2);
				}
			}
			_waitingDictionary.Remove(id);
		}

		public static void UnRegister(string id)
		{
			_mapperDictionary.Remove(id);
		}

		public static void MapToObject(string lookupKey, Action<string, GameObject> onObjectFound)
		{
			SplitKey(lookupKey, out string mapperKey, out string restKey);

			if(_mapperDictionary.TryGetValue(mapperKey, out INetworkObjectMapper? mapper))
			{
				// The wrapper hands the caller the full lookup key, not the rest key the mapper
				// passes, so callers can compare it with the key they asked for.
				mapper.MapToObject(restKey, (string s, GameObject go) => { onObjectFound(lookupKey, go); });
			}
			else
			{
				if(!_waitingDictionary.TryGetValue(mapperKey, out List<(string, Action<string, GameObject>)>? waitList))
				{
					waitList = new List<(string, Action<string, GameObject>)>();
					_waitingDictionary.Add(mapperKey, waitList);
				}
				waitList.Add((lookupKey, onObjectFound));
			}
		}


		internal void RequestTracking(params string[] targetList)
		{
			// For example ("scene", "cube") joins to "scene:cube", the same form used as a
			// tracker's key and lookup key.
			string targetString = string.Join(Separator, targetList);
			Debug.Log($@"RequestTracking {targetString}");
			if (_liveTrackers.TryGetValue(targetString, out NetworkedPositionTracker? tracker))
			{
				Debug.Log($@"Taking ownership of {targetString}");
				// An existing tracker is reused: the holder is set to the local actor and
				// ownership is requested.
				tracker.PhotonTransformController.HolderClientIDControl.SetHolderClientID(PhotonNetwork.LocalPlayer.ActorNumber);
				tracker.TakeOwnerShip();
			}
			else
			{
				Debug.Log($@"Could not find tracker {targetString} instantiating new one");
				// The master client does the spawning and passes the requester's actor number on
				// to the new tracker.
				PhotonMessageManager.SendMessage<int, string>(_photonView, RPCRequestNewNetworkedPositionTracker, RpcTarget.MasterClient, PhotonNetwork.LocalPlayer.ActorNumber, targetString);
			}
		}

		[PunRPC]
		private void RPCRequestNewNetworkedPositionTracker(int requestingPlayer, string target)
		{
			if (_liveTrackers.ContainsKey(target))
			{
				Debug.Log($@"Trackers already contains {target} Not spawning");
				return;
			}
			// Order of the instantiation data matters: NetworkedPositionTracker reads index 0 as
			// the key and index 1 as the requesting actor number.
			PhotonNetwork.InstantiateRoomObject(_trackerPrefabName, Vector3.zero, Quaternion.identity, 0, new object[] { target, requestingPlayer });
		}

		public void ReleaseTracking(params string[] targetList)
		{
			string targetString = string.Join(Separator, targetList);
			Debug.Log($@"RequestReleaseTracking {targetString}");
			if (_liveTrackers.TryGetValue(targetString, out NetworkedPositionTracker? tracker))
			{
				// The entry is removed before the null check so a destroyed tracker does not stay
				// in the dictionary. The check uses Unity's equality, which treats destroyed
				// objects as null.
				_liveTrackers.Remove(targetString);
				if (tracker == null)
				{
					return;
				}
				
				PhotonView trackerView = tracker.GetComponent<PhotonView>();
				// Only the owning client destroys the networked object. Other clients just stop
				// their tracker from driving the target.
				if (trackerView != null && trackerView.IsMine)
				{
					PhotonNetwork.Destroy(tracker.gameObject);
				}
				else
				{
					tracker.IgnoreAllFurtherNetworkInput();
				}
			}
		}

		public NetworkedPositionTracker GetTracker(params string[] targetList)
		{
			string targetString = string.Join(Separator, targetList);
			if(_liveTrackers.TryGetValue(targetString, out NetworkedPositionTracker? tracker))
			{
				return tracker;
			}
			return null;
		}

		public static void RegisterTracker(string key, NetworkedPositionTracker tracker)
		{
			Debug.Log($@"Registered tracker for key {key}");
			_liveTrackers[key] = tracker;
		}

		public static void UnRegisterTracker(string key)
		{
			Debug.Log($@"Unregistering tracker for key {key}");
			_liveTrackers.Remove(key);
		}

		private static void SplitKey(string lookupKey, out string mapperKey, out string restKey)
		{
			// Splits at the first separator: "scene:cube:handle" gives mapper key "scene" and rest
			// "cube:handle", while "scene" alone gives rest "".
			int index = lookupKey.IndexOf(Separator);
			if (index >= 0)
			{
				restKey = lookupKey.Substring(index + 1);
				mapperKey = lookupKey.Substring(0, index);
			}
			else
			{
				mapperKey = lookupKey;
				restKey = "";
			}
		}
	}
}
