/*
 * Consumes MRTK pointer, focus and source-state events on its object while enabled, marking each
 * one as used. Its enabled flag follows the public activator lock: it is copied once in Awake and
 * again on every change the lock reports.
 */
using Microsoft.MixedReality.Toolkit.Input;
using UnityEngine;
using UnityEngine.EventSystems;
using BelvoTo.Synergy.Shared.Tools;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class MRTK_ObjectManipulatorInputMask : MonoBehaviour, IMixedRealityPointerHandler, IMixedRealitySourceStateHandler, IMixedRealityFocusChangedHandler, IMixedRealityFocusHandler
    {
        /// <summary>
        /// Public and readonly so other code can drive the mask through this one lock instance.
        /// </summary>
        public readonly ObjectBasedLock activator = new ObjectBasedLock();

        private void Awake()
        {
            activator.OnActiveStateChanged += ObjectBasedLock_OnActiveStateChanged;
            // The initial state is copied so the mask matches the lock before any change event
            // arrives.
            this.enabled = activator.active;
        }

        private void ObjectBasedLock_OnActiveStateChanged(bool locked)
        {
            // The mask is enabled exactly when the reported value is true.
            this.enabled = locked;
        }

        /// <summary>
        /// Each handler only marks the event used and does nothing else with it.
        /// </summary>
        void IMixedRealityPointerHandler.OnPointerClicked(MixedRealityPointerEventData eventData)
        {
            eventData.Use();
        }

        void IMixedRealityPointerHandler.OnPointerDown(MixedRealityPointerEventData eventData)
        {
            eventData.Use();
        }

        void IMixedRealityPointerHandler.OnPointerDragged(MixedRealityPointerEventData eventData)
        {
            eventData.Use();
        }

        void IMixedRealityPointerHandler.OnPointerUp(MixedRealityPointerEventData eventData)
        {
            eventData.Use();
        }

        void IMixedRealityFocusChangedHandler.OnBeforeFocusChange(FocusEventData eventData)
        {
            eventData.Use();
        }

        void IMixedRealityFocusChangedHandler.OnFocusChanged(FocusEventData eventData)
        {
            eventData.Use();
        }

        void IMixedRealityFocusHandler.OnFocusEnter(FocusEventData eventData)
        {
            eventData.Use();
        }

        void IMixedRealityFocusHandler.OnFocusExit(FocusEventData eventData)
        {
            eventData.Use();
        }

        /// <summary>
        /// Source detect and loss events are consumed in the same way as pointer and focus events.
        /// </summary>
        public void OnSourceDetected(SourceStateEventData eventData)
        {
            eventData.Use();
        }

        public void OnSourceLost(SourceStateEventData eventData)
        {
            eventData.Use();
        }
    }
}
