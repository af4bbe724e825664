using System.Collections.Generic;
using UnityEngine;
using XRDeviceType = BelvoTo.XRCore.BaseXRDeviceManager.XRDeviceType;

namespace BelvoTo.XRCore.Menu
{
    /// <summary>The wrist menu on the user's hand: a hand holding something may not open it.</summary>
    public class WristMenuXRController : MonoBehaviour
    {
        private static readonly Dictionary<XRDeviceType, int> Blocks = new Dictionary<XRDeviceType, int>();

        /// <summary>The hand holds an object; its wrist menu stays shut until it lets go (each block needs its unblock).</summary>
        public static void BlockHandedness(XRDeviceType hand)
        {
            Blocks[hand] = (Blocks.TryGetValue(hand, out var count) ? count : 0) + 1;
        }

        public static void UnblockHandedness(XRDeviceType hand)
        {
            if (Blocks.TryGetValue(hand, out var count))
            {
                if (count <= 1)
                    Blocks.Remove(hand);
                else
                    Blocks[hand] = count - 1;
            }
        }

        public static bool IsBlocked(XRDeviceType hand) => Blocks.ContainsKey(hand);
    }
}
