/*
 * Forwards MRTK hand-tracking touch callbacks on this GameObject to UnityEvents set in the
 * inspector. Touch start raises the typed event with the event data and then the parameterless
 * event; completion and update raise only their parameterless events and ignore the data.
 */
using Microsoft.MixedReality.Toolkit.Input;
using System;
using UnityEngine;
using UnityEngine.Events;

namespace Pelberia.Common
{
    // The class that uses hand tracking to call the touch events on UI buttons
    public class MRTKHandTrackingEventSetter : MonoBehaviour, IMixedRealityTouchHandler
    {
        public BaseInputEventDataImplementation _touchStartedEventData;

        public UnityEvent _touchStartedEvent = null;

        public UnityEvent _touchCompletedEvent = null;

        public UnityEvent _touchUpdatedEvent = null;

        public void OnTouchStarted(HandTrackingInputEventData eventData)
        {
            _touchStartedEventData?.Invoke(eventData);
            _touchStartedEvent?.Invoke();
        }

        public void OnTouchCompleted(HandTrackingInputEventData eventData)
        {
            _touchCompletedEvent?.Invoke();
        }

        public void OnTouchUpdated(HandTrackingInputEventData eventData)
        {
            _touchUpdatedEvent?.Invoke();
        }
    }

    /// <summary>
    /// A concrete serializable subclass of the generic UnityEvent, which lets the inspector show
    /// and store the event that receives touch data.
    /// </summary>
    [Serializable]
    public class BaseInputEventDataImplementation : UnityEvent<BaseInputEventData>
    {

    }
}
