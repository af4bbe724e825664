/*
 * Carries the environment audio level between clients through one PhotonView. Local changes go out
 * as RPCs to the other clients, and requests for the current level go to the master client. Each
 * receiving RPC hands its values straight to the EnvironmentAudioManager singleton. Volume changes
 * are sent after a 0.1 second delay and thinned so that at most two are pending, while mute
 * changes go out at once.
 */
using System.Collections;
using System.Collections.Generic;
using Photon.Pun;
using Pelberia.Common.Multiplayer;
using BelvoTo.Multiplayer.PhotonImplementation;
using UnityEngine;
using BelvoTo.Utilities;

namespace Common.Audio.Scripts
{
    [RequireComponent(typeof(PhotonView))]
    public class EnvironmentAudioNetworkSync : MonoBehaviour
    {
        private PhotonView _photonView;
        private readonly List<Coroutine> _setVolumeMessages = new List<Coroutine>();

        private void Awake()
        {
            _photonView = GetComponent<PhotonView>();
        }

        public void SetMuted(bool muted)
        {
            SendVolume(muted: muted);
        }

        public void SetVolume(float volume)
        {
            Coroutine delayedRpc = null;
            delayedRpc = StartCoroutine(SendVolumeDelayed(volume, callback: () =>
            {
                // Each send removes itself from the list once it has gone out, so the oldest slot
                // is freed for the next change.
                if (delayedRpc != null && _setVolumeMessages.Contains(delayedRpc))
                {
                    _setVolumeMessages.Remove(delayedRpc);
                }
            }));

            // Keeps the oldest pending send and the newest one: any send between them is stopped
            // before the new one is added. With sends A and B pending, a new C stops B and leaves
            // A and C, so a run of rapid changes sends the first value and the last.
            while (_setVolumeMessages.Count > 1)
            {
                var e = _setVolumeMessages[1];
                StopCoroutine(e);
                _setVolumeMessages.RemoveAt(1);
            }

            _setVolumeMessages.Add(delayedRpc);
        }

        public void RequestVolume()
        {
            PhotonMessageManager.SendMessage(_photonView, RpcRequestVolume, RpcTarget.MasterClient);
        }

        private IEnumerator SendVolumeDelayed(float? volume = null, bool? muted = null, System.Action callback = null)
        {
            yield return new WaitForSeconds(0.1f);
            SendVolume(volume, muted);
            callback?.Invoke();
        }
        
        public void SendVolume(float? volume = null, bool? muted = null)
        {
            // Null values are sent as they are, and receivers keep their own setting for any value
            // that is null.
            PhotonMessageManager.SendMessage<float?, bool?>(_photonView, RpcSetVolume, RpcTarget.Others, volume, muted);
        }

        [PunRPC]
        private void RpcSetVolume(float? volume, bool? muted)
        {
            EnvironmentAudioManager.Instance.OnOtherPlayerChangedVolume(volume, muted);
        }

        [PunRPC]
        private void RpcRequestVolume()
        {
            EnvironmentAudioManager.Instance.OnOtherPlayerRequestVolume();
        }
    }
}
