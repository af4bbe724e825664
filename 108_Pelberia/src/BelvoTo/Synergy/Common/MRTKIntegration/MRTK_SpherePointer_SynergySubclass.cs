/*
 * Extends the toolkit's sphere pointer so that grab and pointer actions fire only on objects whose
 * layer is in a configurable mask. Start captures the inspector masks as the standard pair.
 * UpdateLayers later swaps in other masks or restores that pair, and it does nothing until Start
 * has run. The two Should…Triggered overrides test the focused object's layer against the current
 * masks. HasUnIgnoredAction reports whether either action is set and not in a caller's ignore
 * list.
 */
using Microsoft.MixedReality.Toolkit.Input;
using System.Collections.Generic;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    [AddComponentMenu("Scripts/Synergy/MRTK/SDK/SpherePointer")]
    public class MRTK_SpherePointer_SynergySubclass : SpherePointer
    {
        [System.Serializable]
        public enum Role
        {
            Normal,
            NearClick
        }

        [SerializeField]
        public Role PointerRole = Role.Normal;

        #pragma warning disable 0414
        [Header("Feedforward")]
        [Tooltip("Should this be treated as a feedforward-only pointer?")]
        [SerializeField]
        private bool _isFeedforwardOnly = false;
        #pragma warning restore 0414
        /// <summary>
        /// Read-only view of the inspector flag; nothing in this class writes it after
        /// serialization.
        /// </summary>
        public bool IsFeedforwardPointer { get { return _isFeedforwardOnly; } }

        [Header("Grab Layers")]
        [Tooltip("When grab action is used, pointer events will only be sent to the objects with a selected layer.")]
        [SerializeField]
        private LayerMask _grabLayers = 0;

        [Header("Pointer Layers")]
        [Tooltip("When pointer action is used, pointer events will only be sent to the objects with a selected layer.")]
        [SerializeField]
        private LayerMask _pointerLayers = 0;

        /// <summary>
        /// Before Start copies the inspector masks there are no standard values to restore, so
        /// UpdateLayers ignores any call made that early.
        /// </summary>
        private bool _standardLayersSet = false;
        private LayerMask _standardGrabLayers;
        private LayerMask _standardPointerLayers;

        override protected void Start()
        {
            base.Start();
            _standardGrabLayers = _grabLayers;
            _standardPointerLayers = _pointerLayers;
            _standardLayersSet = true;
        }

        public bool HasUnIgnoredAction(List<MixedRealityInputAction> ignoreActions)
        {
            // An action counts only if it is not None and is absent from ignoreActions; Contains
            // is reached only for a set action.
            if (grabAction != MixedRealityInputAction.None && !ignoreActions.Contains(grabAction))
            {
                return true;
            }

            if (pointerAction != MixedRealityInputAction.None && !ignoreActions.Contains(pointerAction))
            {
                return true;
            }

            return false;
        }

        public void UpdateLayers( bool standard, LayerMask grabLayers, LayerMask pointerLayers )
        {
            if( !_standardLayersSet )
            {
                return;
            }
            // When standard is true the passed masks are ignored, which is why callers can pass 0
            // for both.
            _grabLayers = standard ? _standardGrabLayers: grabLayers;
            _pointerLayers = standard ? _standardPointerLayers : pointerLayers;
        }

        public override bool ShouldGrabActionBeTriggered(GameObject focusedObject)
        {
            // With no focused object there is no layer to test, so the action is allowed.
            if (focusedObject == null){ return true; };
            // True when the layer's bit is already in the mask, because OR-ing it in then leaves
            // the mask unchanged. For mask 0b1001 and layer 3, 1<<3 is 0b1000 and the OR stays
            // 0b1001, so the result is true. For layer 1 the OR gives 0b1011, so the result is
            // false.
            return (_grabLayers == (_grabLayers | (1 << focusedObject.layer)));
        }
        public override bool ShouldPointerActionBeTriggered(GameObject focusedObject)
        {
            if (focusedObject == null) { return true; };
            return (_pointerLayers == (_pointerLayers | (1 << focusedObject.layer)));
        }
    }
}
