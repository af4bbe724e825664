using System.Collections;
using Photon.Pun;
using UnityEngine;

namespace Pelberia.Common.MemoryDebug
{
    /// <summary>
    /// The debug menu's network check: sends a run of RPCs with a payload of the set size to every
    /// user of the session, and logs each one that arrives with how long it took.
    /// </summary>
    [RequireComponent(typeof(PhotonView))]
    public class PhotonDebuggingHelper : MonoBehaviour
    {
        [SerializeField] private int _rpcCount = 10;
        [SerializeField] private int _payloadBytes = 1024;
        [SerializeField] private float _interval = 0.5f;

        private Coroutine _sending;

        public int ReceivedCount { get; private set; }

        public void StartSendingRPC()
        {
            if (_sending != null)
            {
                StopCoroutine(_sending);
            }
            ReceivedCount = 0;
            _sending = StartCoroutine(SendRpcs());
        }

        private IEnumerator SendRpcs()
        {
            var view = GetComponent<PhotonView>();
            for (int i = 0; i < _rpcCount; i++)
            {
                view.RPC(nameof(DebugRpc), RpcTarget.All, i, Time.realtimeSinceStartup, new byte[_payloadBytes]);
                yield return new WaitForSeconds(_interval);
            }
            _sending = null;
        }

        [PunRPC]
        private void DebugRpc(int index, float sentAt, byte[] payload)
        {
            ReceivedCount++;
            Debug.Log($"[PhotonDebuggingHelper] RPC {index + 1}/{_rpcCount} ({payload.Length} bytes) after {(Time.realtimeSinceStartup - sentAt) * 1000f:F0} ms");
        }
    }
}
