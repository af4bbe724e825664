/*
 * Relays a write-only BlockPose flag to PoseBlockUpdated subscribers; nothing is stored, so every
 * set raises the event, even with a repeated value.
 */
using System;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class MRTK_PointerHandPoseBlocker : MonoBehaviour
    {
        public event Action<bool> PoseBlockUpdated;

        public bool BlockPose
        {
            set
            {
                PoseBlockUpdated?.Invoke(value);
            }
        }
    }
}
