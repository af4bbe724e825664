/*
 * Lets any code end every ObjectManipulator drag at once. Each instance subscribes to a shared
 * static event in Awake and unsubscribes in OnDestroy. ForceEndManipulation raises the event, and
 * each instance ends manipulation on its own ObjectManipulator if one is attached.
 */
using Microsoft.MixedReality.Toolkit.UI;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class MRTK_ForceEndManipulation : MonoBehaviour
    {
        private static event System.Action _endManipulationCallback;
        public static void ForceEndManipulation() => _endManipulationCallback?.Invoke();
        private void Awake()
        {
            _endManipulationCallback += OnForceEndManipulation;
        }

        private void OnDestroy()
        {
            _endManipulationCallback -= OnForceEndManipulation;
        }
        private void OnForceEndManipulation()
        {
            // The lookup runs on every call, so a manipulator added after Awake is still found.
            ObjectManipulator objManip = GetComponent<ObjectManipulator>();
            if (objManip != null)
            {
                objManip.ForceEndManipulation();
            }
        }
    }
}
