/*
 * Networked companion of EnvironmentSettingsManager that lives on a PhotonView and relays settings
 * as JSON strings through RPCs. A local send goes to every other client. A non-master client's
 * request goes to the master, which answers by sending its current settings to all other clients.
 * On Photon instantiation it registers itself with the manager.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Synergy.SynergyAppState;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.Multiplayer.PhotonImplementation;
using BelvoTo.UnityUtil;
using BelvoTo.Utilities;

namespace Common.Audio.Scripts
{
    [RequireComponent(typeof(PhotonView))]
    public class EnvironmentSettingsNetworkSync : MonoBehaviour, IPunInstantiateMagicCallback
    {
        private PhotonView _photonView;
        private readonly List<Coroutine> _setSettingsMessages = new List<Coroutine>();

        private void Awake()
        {
            _photonView = GetComponent<PhotonView>();
        }

        public void RequestSettings()
        {
            PhotonMessageManager.SendMessage(_photonView, (Action)RpcRequestEnvironmentSettings, RpcTarget.MasterClient);
        }

        /// <summary>
        /// Immediate sends go out right away. Delayed sends wait 0.1 s, and the list keeps at most
        /// the oldest pending send plus the newest one.
        /// </summary>
        public void SendSettings(EnvironmentSettings settings, bool delayed = false)
        {
            if (!delayed)
            {
                DoSendSettings(settings);
                return;
            }

            // The variable is declared before StartCoroutine so the completion callback, which
            // runs after the wait, can find and remove its own entry.
            Coroutine coroutine = null;
            coroutine = StartCoroutine(SendSettingsDelayed(settings, () =>
            {
                if (coroutine != null && _setSettingsMessages.Contains(coroutine))
                {
                    _setSettingsMessages.Remove(coroutine);
                }
            }));

            //stop the pending delayed sends queued after the first one before adding the latest
            while (_setSettingsMessages.Count > 1)
            {
                Coroutine setting = _setSettingsMessages[1];
                StopCoroutine(setting);
                _setSettingsMessages.RemoveAt(1);
            }
            // Example: with A, B and C sent delayed within 0.1 s, the list goes [A], then [A,B],
            // then B is stopped and the list becomes [A,C]. A and C are sent, B never is.
            _setSettingsMessages.Add(coroutine);
        }

        private IEnumerator SendSettingsDelayed(EnvironmentSettings settings, System.Action callback = null)
        {
            yield return new WaitForSeconds(0.1f);
            DoSendSettings(settings);
            callback?.Invoke();
        }

        /// <summary>
        /// RpcTarget.Others means the sender never applies its own message; it has already applied
        /// the change locally.
        /// </summary>
        private void DoSendSettings(EnvironmentSettings settings)
        {
            string environmentSettingsJson = JsonHelper.ToJson(settings);
            PhotonMessageManager.SendMessage<string>(_photonView, RpcSetEnvironmentSettings, RpcTarget.Others, environmentSettingsJson);
        }

        [PunRPC]
        private void RpcSetEnvironmentSettings(string environmentSettingsJson)
        {
            EnvironmentSettings usedSettings = JsonHelper.FromJson<EnvironmentSettings>(environmentSettingsJson);
            MonoSingleton<EnvironmentSettingsManager>.Instance.OnOtherPlayerChangedEnvironmentSettings(usedSettings);
        }

        [PunRPC]
        private void RpcRequestEnvironmentSettings()
        {
            // The reply goes to all other clients, not just the requester, so every non-master
            // client re-applies the master's settings.
            SendSettings(MonoSingleton<EnvironmentSettingsManager>.Instance.EnvironmentSettings);
        }

        /// <summary>
        /// Runs on every client when the room object appears. This is how non-master clients get
        /// their reference.
        /// </summary>
        public void OnPhotonInstantiate(PhotonMessageInfo info)
        {
            MonoSingleton<EnvironmentSettingsManager>.Instance.OnNetworkSyncInstantiated(this);
        }
    }
}
