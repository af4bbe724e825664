/*
 * A touch pointer that limits grab and pointer actions to objects on layers chosen in the
 * inspector. Both overrides allow the action when nothing is focused and otherwise test the
 * focused object's layer against their own mask.
 */
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;

namespace Microsoft.MixedReality.Toolkit.Input
{
    [AddComponentMenu("Scripts/MRTK/SDK/TouchPointer")]
    public class MRTK_TouchPointer_SynergySubclass : TouchPointer
    {
        [Header("Grab Layers")]
        [Tooltip("When grab action is used, pointer events will only be sent to the objects with a selected layer.")]
        [SerializeField]
        private LayerMask _grabLayers = 0;

        [Header("Pointer Layers")]
        [Tooltip("When pointer action is used, pointer events will only be sent to the objects with a selected layer.")]
        [SerializeField]
        private LayerMask _pointerLayers = 0;

        public override bool ShouldGrabActionBeTriggered(GameObject focusedObject)
        {
            if (focusedObject == null)
            {
                return true;
            }
            // OR-ing in the object's layer bit leaves the mask unchanged only when that bit is
            // already set; for example, a mask of 256 allows an object on layer 8, while the
            // default mask 0 rejects every focused object.
            return (_grabLayers == (_grabLayers | 1 << focusedObject.layer));
        }        
        
        public override bool ShouldPointerActionBeTriggered(GameObject focusedObject)
        {
            if (focusedObject == null)
            {
                return true;
            }
            return (_pointerLayers == (_pointerLayers | 1 << focusedObject.layer));
        }
    }
}
