using System;
using Photon.Pun;
using Photon.Realtime;

namespace BelvoTo.Multiplayer.PhotonImplementation
{
    /// <summary>
    /// Sends a network message as a call of a method marked [PunRPC] on the view's object, named by
    /// the delegate given, to the players the target names.
    /// </summary>
    public static class PhotonMessageManager
    {
        public static void SendMessage(PhotonView view, Delegate method, RpcTarget target, params object[] args)
        {
            if (Check(view, method))
                view.RPC(method.Method.Name, target, args ?? Array.Empty<object>());
        }

        public static void SendMessage(PhotonView view, Delegate method, Player target, params object[] args)
        {
            if (Check(view, method) && target != null)
                view.RPC(method.Method.Name, target, args ?? Array.Empty<object>());
        }

        public static void SendMessage(PhotonView view, Action method, RpcTarget target) => SendMessage(view, (Delegate)method, target);

        public static void SendMessage<T1>(PhotonView view, Action<T1> method, RpcTarget target, T1 arg1) =>
            SendMessage(view, (Delegate)method, target, arg1);

        public static void SendMessage<T1, T2>(PhotonView view, Action<T1, T2> method, RpcTarget target, T1 arg1, T2 arg2) =>
            SendMessage(view, (Delegate)method, target, arg1, arg2);

        /// <summary>The player of the current session with that actor number, or null.</summary>
        public static Player GetPlayerFromActorNumber(int actorNumber) => PhotonNetwork.CurrentRoom?.GetPlayer(actorNumber);

        private static bool Check(PhotonView view, Delegate method)
        {
            if (view == null || method == null)
            {
                UnityEngine.Debug.LogWarning("[PhotonMessageManager] No view or method to send " + method?.Method.Name);
                return false;
            }
            return true;
        }
    }
}
