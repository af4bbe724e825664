using Photon.Pun;
using UnityEngine;

namespace BelvoTo.DrawingSynchronization
{
    /// <summary>
    /// The colour a pen tip draws in; set with sync, it goes to the session's other users too
    /// (through the tip's photon view, when it has one).
    /// </summary>
    public class DrawingSynchronizer : MonoBehaviour
    {
        public Color Color { get; private set; } = Color.black;

        public void SetColor(Color color, bool sync)
        {
            Color = color;
            var view = GetComponent<PhotonView>();
            if (sync && view != null && PhotonNetwork.InRoom)
            {
                view.RPC(nameof(RpcSetColor), RpcTarget.Others, color.r, color.g, color.b, color.a);
            }
        }

        [PunRPC]
        private void RpcSetColor(float r, float g, float b, float a)
        {
            Color = new Color(r, g, b, a);
        }
    }
}
