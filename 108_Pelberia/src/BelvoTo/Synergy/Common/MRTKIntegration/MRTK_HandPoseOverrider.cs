/*
 * Chooses the hand poses a pointer shows while interacting with this object. Setup runs in one of
 * two modes. In grab-point mode the pointer-down pose comes from the first grab point for the
 * pointer's hand; in fixed mode the configured focus and pointer-down poses are returned as given.
 * GetHandPoseConfiguration returns a (priority, focus pose, pointer-down pose) tuple with a
 * validity flag, then rejects focus poses that feed-forward sphere pointers must ignore.
 */
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Utilities;
using System.Collections.Generic;
using System.Linq;
using Pelberia.Common;
using Pelberia.Common.Multiplayer.Avatars;
using Pelberia.Common.Procedures;
using UnityEngine;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class MRTK_HandPoseOverrider : MonoBehaviour
    {
        public bool BeingDestroyed { get; set; }

        /// <summary>
        /// Per-hand grab points, read only in grab-point mode; Setup stores the caller's list
        /// objects themselves, so later edits by the caller are seen here.
        /// </summary>
        private List<GrabPointData> _rightGrabPoints = new List<GrabPointData>();
        private List<GrabPointData> _leftGrabPoints = new List<GrabPointData>();
        private HandPose _focusHandPose;
        private HandPose? _pointerDownHandPose;
        /// <summary>
        /// True after the grab-point Setup and false after the fixed Setup; selects the branch
        /// taken in GetHandPoseConfigurationInternal.
        /// </summary>
        private bool _grabPointOverrider;
        private List<HandPose> _ignoreFeedforwardHandPoses = new List<HandPose>();
        /// <summary>
        /// Written only by the fixed Setup, so the grab-point Setup keeps whatever value was set
        /// before.
        /// </summary>
        private bool _allowDistanceFeedForward;

        public void Setup(List<GrabPointData> rightGrabPoints, List<GrabPointData> leftGrabPoints, HandPose defaultFocusHandPose, HandPose? defaultPointerDownHandPose, List<HandPose> ignoreFeedforwardHandPoses = null)
        {
            _grabPointOverrider = true;
            _focusHandPose = defaultFocusHandPose;
            _pointerDownHandPose = defaultPointerDownHandPose;
            _rightGrabPoints = rightGrabPoints;
            _leftGrabPoints = leftGrabPoints;
            // Null becomes an empty list so the Contains check in IsValidFeedforwardHandPose
            // always has a list.
            _ignoreFeedforwardHandPoses = ignoreFeedforwardHandPoses ?? new List<HandPose>();
        }

        public void Setup(HandPose focusHandPose, HandPose? pointerDownHandPose, List<HandPose> ignoreFeedforwardHandPoses = null, bool allowDistanceFeedForward = false)
        {
            _grabPointOverrider = false;
            _focusHandPose = focusHandPose;
            _pointerDownHandPose = pointerDownHandPose;
            _ignoreFeedforwardHandPoses = ignoreFeedforwardHandPoses ?? new List<HandPose>();
            _allowDistanceFeedForward = allowDistanceFeedForward;
        }


        public bool GetHandPoseConfiguration(IMixedRealityPointer mixedRealityPointer, out (int priority, HandPose focusHandPose, HandPose? pointerDownHandPose) handPoseConfiguration)
        {
            bool validHandPose = GetHandPoseConfigurationInternal(mixedRealityPointer, out handPoseConfiguration);
            // A valid result whose focus pose fails the feed-forward check is returned as false,
            // with its focus pose replaced by the configured one and its priority and pointer-down
            // pose kept.
            if (validHandPose && !IsValidFeedforwardHandPose(mixedRealityPointer, handPoseConfiguration.focusHandPose))
            {
                handPoseConfiguration = (handPoseConfiguration.priority, _focusHandPose, handPoseConfiguration.pointerDownHandPose);
                return false;
            }
            return validHandPose;
        }

        private bool GetHandPoseConfigurationInternal(IMixedRealityPointer mixedRealityPointer, out (int priority, HandPose focusHandPose, HandPose? pointerDownHandPose) handPoseConfiguration)
        {
            // Default result at priority 1; returned unchanged with false when the component is
            // disabled and with true in fixed mode.
            handPoseConfiguration = (1, _focusHandPose, _pointerDownHandPose);
            if (!enabled)
            {
                return false;
            }

            if (_grabPointOverrider)
            {
                // Grab-point mode with neither list having content behaves like fixed mode.
                if (_leftGrabPoints.HasContent() == false && _rightGrabPoints.HasContent() == false)
                {
                    return true;
                }

                // By default, we don't want to ever allow grab
                handPoseConfiguration = (0, HandPose.GRAB, HandPose.GRAB);

                // Without a pointer or controller the result stays the priority-0 grab tuple and
                // is reported invalid.
                if (mixedRealityPointer == null || mixedRealityPointer.Controller == null)
                {
                    return false;
                }
                Handedness handedness = mixedRealityPointer.Controller.ControllerHandedness;
                switch (handedness)
                {
                    case Handedness.Left:
                        return GetHandPoseConfiguration(_leftGrabPoints, ref handPoseConfiguration);
                    case Handedness.Right:
                        return GetHandPoseConfiguration(_rightGrabPoints, ref handPoseConfiguration);
                }
                // Any handedness other than Left or Right, such as none or both, gets the
                // priority-0 grab tuple and false.
                return false;
            }
            return true;
        }

        /// <summary>
        /// An empty hand list returns false and leaves the caller's priority-0 grab tuple;
        /// otherwise priority 1 with the default hand focus and the first grab point's pose on
        /// pointer down.
        /// </summary>
        private bool GetHandPoseConfiguration(List<GrabPointData> grabPoints, ref (int priority, HandPose focusHandPose, HandPose? pointerDownHandPose) handPoseConfiguration)
        {
            if (grabPoints.HasContent() == false)
            {
                return false;
            }

            handPoseConfiguration = (1, HandPose.DEFAULT_HAND, GetGrabPoint(grabPoints).HandPoseType);
            return true;
        }

        private GrabPointData GetGrabPoint(List<GrabPointData> grabPoints)
        {
            return grabPoints.First();
        }

        /// <summary>
        /// Pointers that are not the Synergy sphere subclass pass only when distance feed-forward
        /// was allowed. Sphere pointers that are not feed-forward always pass, and feed-forward
        /// ones pass unless the pose is in the ignore list.
        /// </summary>
        public bool IsValidFeedforwardHandPose(IMixedRealityPointer mixedRealityPointer, HandPose handPose)
        {
            // Ignore Distance based feedforward here
            if(mixedRealityPointer is not MRTK_SpherePointer_SynergySubclass sphereP)
            {
                return _allowDistanceFeedForward;
            }
            // These hand poses are allowed if this is not a feedforward distance based, or
            // if it is, we also need to check the ignore list
            return sphereP.IsFeedforwardPointer == false || ( sphereP.IsFeedforwardPointer && _ignoreFeedforwardHandPoses.Contains(handPose) == false);
        }
    }
}
