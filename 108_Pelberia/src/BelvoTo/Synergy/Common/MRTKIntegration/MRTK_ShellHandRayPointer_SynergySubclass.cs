/*
 * Extends the shell hand ray pointer with two layer masks that decide, for each focused object,
 * whether grab and pointer actions fire; when there is no focused object, both always fire.
 */
using Microsoft.MixedReality.Toolkit;
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    [AddComponentMenu("Scripts/MRTK/SDK/ShellHandRayPointer")]
    public class MRTK_ShellHandRayPointer_SynergySubclass : ShellHandRayPointer
    {
        [Header("Grab Layers"), Tooltip("When grab action is used, pointer events will only be sent to the objects with a selected layer."), SerializeField]
        private LayerMask _grabLayers = 0;
        [Header("Pointer Layers"), Tooltip("When pointer action is used, pointer events will only be sent to the objects with a selected layer."), SerializeField]
        private LayerMask _pointerLayers = 0;

        /// <summary>
        /// OR-ing the layer bit leaves the mask unchanged only when the bit is already set: layer 5
        /// with mask 32 gives 32 == 32, so the result is true. The default mask of 0 rejects every
        /// focused object.
        /// </summary>
        public override bool ShouldGrabActionBeTriggered(GameObject focusedObject)
        {
            if (focusedObject == null)
                return true;
            else
                return (_grabLayers == (_grabLayers | (1 << focusedObject.layer)));
        }

        public override bool ShouldPointerActionBeTriggered(GameObject focusedObject)
        {
            if (focusedObject == null)
                return true;
            else
                return (_pointerLayers == (_pointerLayers | (1 << focusedObject.layer)));
        }
    }
}
