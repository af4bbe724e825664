using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    /// <summary>The cursor on a hand's fingertip: the poke pointer it belongs to and where the fingertip is.</summary>
    public class SynergyFingerCursor : MonoBehaviour
    {
        public IMixedRealityPointer Pointer { get; set; }

        public Vector3 GetFingerPosition()
        {
            return transform.position;
        }

        public Quaternion GetFingerRotation()
        {
            return transform.rotation;
        }
    }
}
