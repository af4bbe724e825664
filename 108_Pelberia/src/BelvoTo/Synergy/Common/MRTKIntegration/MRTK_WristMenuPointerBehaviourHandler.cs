/*
 * While enabled, narrows one hand's sphere pointer to the wrist-menu grab and pointer layers, sets
 * BlockPose on its optional pose-blocker component, and turns that hand's ray pointer off.
 * OnDisable undoes each change: the sphere pointer returns to its standard masks, BlockPose is
 * cleared and the ray goes back to default behaviour.
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class MRTK_WristMenuPointerBehaviourHandler : MonoBehaviour
    {
        [SerializeField]
        private Handedness _handedness;

        [SerializeField]
        private LayerMask _wristMenuEnabledGrabLayers;

        [SerializeField]
        private LayerMask _wristMenuEnabledPointerLayers;

        private void OnEnable()
        {
            //We have to tweak the Pointer to only send the right events
            MRTK_SpherePointer_SynergySubclass pointer = PointerUtils.GetPointer<MRTK_SpherePointer_SynergySubclass>(_handedness);
            // With no sphere pointer for this hand, the layer and pose steps are skipped, but the
            // ray is still switched off below.
            if (pointer != null)
            {
                // Passing false makes the wrist-menu masks replace the current ones. If the
                // pointer's Start has not run yet, UpdateLayers ignores the call.
                pointer.UpdateLayers(false, _wristMenuEnabledGrabLayers, _wristMenuEnabledPointerLayers);
                MRTK_PointerHandPoseBlocker handPoseBlocker = pointer.GetComponent<MRTK_PointerHandPoseBlocker>();
                if (handPoseBlocker != null)
                {
                    handPoseBlocker.BlockPose = true;
                }
            }

            //we want to specifically limit the hand beams ability to perform grabs & goes home when interacting with the wrist menu.
            PointerUtils.SetPointerBehavior<MRTK_ShellHandRayPointer_SynergySubclass>(PointerBehavior.AlwaysOff, _handedness);
        }

        private void OnDisable()
        {

            //Revert changes made to the pointer
            MRTK_SpherePointer_SynergySubclass pointer = PointerUtils.GetPointer<MRTK_SpherePointer_SynergySubclass>(_handedness);
            if (pointer != null)
            {
                // With standard true the zero masks are ignored and the masks captured in Start
                // are restored.
                pointer.UpdateLayers(true, 0, 0);
                MRTK_PointerHandPoseBlocker handPoseBlocker = pointer.GetComponent<MRTK_PointerHandPoseBlocker>();
                if (handPoseBlocker != null)
                {
                    handPoseBlocker.BlockPose = false;
                }
            }

            // Default returns the ray to the toolkit's normal behaviour rather than forcing it on.
            PointerUtils.SetPointerBehavior<MRTK_ShellHandRayPointer_SynergySubclass>(PointerBehavior.Default, _handedness);
        }
    }
}
