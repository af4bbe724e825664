// Stand-in for the Mixed Reality Toolkit 2 input layer (namespaces Microsoft.MixedReality.Toolkit.Input and
// .Input.Utilities, .Teleport): input actions, input sources and controllers, the handler interfaces and their event
// data, the pointers (subclassed by the scripts) and PointerUtils. No device is read: a pointer keeps its pose, its
// controller and what it hits as they are set, and PointerUtils switches pointers on and off.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.MixedReality.Toolkit.Physics;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Microsoft.MixedReality.Toolkit.Input
{
    /// <summary>An input action of the toolkit's input profile (e.g. Select, Grip Press).</summary>
    [Serializable]
    public struct MixedRealityInputAction : IEquatable<MixedRealityInputAction>
    {
        [SerializeField] private uint id;
        [SerializeField] private string description;
        [SerializeField] private AxisType axisConstraint;

        public MixedRealityInputAction(uint id, string description, AxisType axisConstraint = AxisType.None)
        {
            this.id = id;
            this.description = description;
            this.axisConstraint = axisConstraint;
        }

        public static MixedRealityInputAction None { get; } = new MixedRealityInputAction(0, "None");

        public uint Id => id;
        public string Description => description;
        public AxisType AxisConstraint => axisConstraint;

        public bool Equals(MixedRealityInputAction other) => Id == other.Id && AxisConstraint == other.AxisConstraint;
        public override bool Equals(object obj) => obj is MixedRealityInputAction other && Equals(other);
        public override int GetHashCode() => HashCode.Combine(Id, AxisConstraint);
        public static bool operator ==(MixedRealityInputAction left, MixedRealityInputAction right) => left.Equals(right);
        public static bool operator !=(MixedRealityInputAction left, MixedRealityInputAction right) => !left.Equals(right);
    }

    /// <summary>One of a controller's inputs mapped to an action.</summary>
    public class MixedRealityInteractionMapping
    {
    }

    public interface IMixedRealityInputSource
    {
        uint SourceId { get; }
        string SourceName { get; }
        IMixedRealityPointer[] Pointers { get; }
    }

    public interface IMixedRealityControllerVisualizer
    {
    }

    public interface IMixedRealityController
    {
        bool Enabled { get; set; }
        TrackingState TrackingState { get; }
        Handedness ControllerHandedness { get; }
        IMixedRealityInputSource InputSource { get; }
        IMixedRealityControllerVisualizer Visualizer { get; }
        bool IsPositionAvailable { get; }
        bool IsPositionApproximate { get; }
        bool IsRotationAvailable { get; }
        MixedRealityInteractionMapping[] Interactions { get; }
        Vector3 AngularVelocity { get; }
        Vector3 Velocity { get; }
        bool IsInPointingPose { get; }
    }

    /// <summary>An input source with its pointers, for code that creates its own.</summary>
    public class BaseGenericInputSource : IMixedRealityInputSource
    {
        private static uint s_NextSourceId = 1;

        /// <summary>
        /// Source ids here come from a static counter that starts at 1, one per instance. In the
        /// toolkit, ids come from the input system's GenerateNewSourceId.
        /// </summary>
        public BaseGenericInputSource(string name, IMixedRealityPointer[] pointers = null)
        {
            SourceId = s_NextSourceId++;
            SourceName = name;
            Pointers = pointers ?? Array.Empty<IMixedRealityPointer>();
        }

        public uint SourceId { get; }
        public string SourceName { get; }
        public IMixedRealityPointer[] Pointers { get; }
    }

    /// <summary>What a pointer's last focus raycast found.</summary>
    public interface IPointerResult
    {
        FocusDetails Details { get; }
    }

    public class PointerResult : IPointerResult
    {
        public FocusDetails Details { get; set; }
    }

    public interface IMixedRealityPointer
    {
        IMixedRealityController Controller { get; set; }
        IMixedRealityInputSource InputSourceParent { get; }
        bool IsInteractionEnabled { get; }
        Vector3 Position { get; }
        Quaternion Rotation { get; }
        IPointerResult Result { get; set; }
    }

    public interface IMixedRealityPointerHandler : IEventSystemHandler
    {
        void OnPointerDown(MixedRealityPointerEventData eventData);
        void OnPointerDragged(MixedRealityPointerEventData eventData);
        void OnPointerUp(MixedRealityPointerEventData eventData);
        void OnPointerClicked(MixedRealityPointerEventData eventData);
    }

    public interface IMixedRealitySourceStateHandler : IEventSystemHandler
    {
        void OnSourceDetected(SourceStateEventData eventData);
        void OnSourceLost(SourceStateEventData eventData);
    }

    public interface IMixedRealityFocusChangedHandler : IEventSystemHandler
    {
        void OnBeforeFocusChange(FocusEventData eventData);
        void OnFocusChanged(FocusEventData eventData);
    }

    public interface IMixedRealityFocusHandler : IEventSystemHandler
    {
        void OnFocusEnter(FocusEventData eventData);
        void OnFocusExit(FocusEventData eventData);
    }

    public interface IMixedRealityTouchHandler : IEventSystemHandler
    {
        void OnTouchStarted(HandTrackingInputEventData eventData);
        void OnTouchCompleted(HandTrackingInputEventData eventData);
        void OnTouchUpdated(HandTrackingInputEventData eventData);
    }

    public abstract class BaseInputEventData : BaseEventData
    {
        protected BaseInputEventData(EventSystem eventSystem) : base(eventSystem) { }

        public IMixedRealityInputSource InputSource { get; private set; }

        public MixedRealityInputAction MixedRealityInputAction { get; private set; }

        protected void BaseInitialize(IMixedRealityInputSource inputSource, MixedRealityInputAction inputAction)
        {
            Reset();
            InputSource = inputSource;
            MixedRealityInputAction = inputAction;
        }
    }

    public class SourceStateEventData : BaseInputEventData
    {
        public SourceStateEventData(EventSystem eventSystem) : base(eventSystem) { }

        public IMixedRealityController Controller { get; private set; }

        public void Initialize(IMixedRealityInputSource inputSource, IMixedRealityController controller)
        {
            BaseInitialize(inputSource, MixedRealityInputAction.None);
            Controller = controller;
        }
    }

    public class InputEventData : BaseInputEventData
    {
        public InputEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Handedness Handedness { get; private set; }

        public void Initialize(IMixedRealityInputSource inputSource, Handedness handedness, MixedRealityInputAction inputAction)
        {
            BaseInitialize(inputSource, inputAction);
            Handedness = handedness;
        }
    }

    public class MixedRealityPointerEventData : InputEventData
    {
        public MixedRealityPointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public IMixedRealityPointer Pointer { get; private set; }

        public void Initialize(IMixedRealityPointer pointer, MixedRealityInputAction inputAction, Handedness handedness = Handedness.None)
        {
            Initialize(pointer?.InputSourceParent, handedness, inputAction);
            Pointer = pointer;
        }
    }

    public class HandTrackingInputEventData : InputEventData
    {
        public HandTrackingInputEventData(EventSystem eventSystem) : base(eventSystem) { }

        public IMixedRealityController Controller { get; private set; }

        public void Initialize(IMixedRealityInputSource inputSource, IMixedRealityController controller, Handedness handedness)
        {
            Initialize(inputSource, handedness, MixedRealityInputAction.None);
            Controller = controller;
        }
    }

    /// <summary>
    /// This stub's focus event data has no members of its own. The toolkit's version carries the
    /// pointer and the old and new focused objects.
    /// </summary>
    public class FocusEventData : BaseEventData
    {
        public FocusEventData(EventSystem eventSystem) : base(eventSystem) { }

    }

    public enum PointerBehavior
    {
        Default = 0,
        AlwaysOn,
        AlwaysOff,
    }

    /// <summary>
    /// Base of the toolkit's pointers: its controller and handedness, pose, raycast origin, what it hits, and whether its
    /// behaviour lets it interact.
    /// </summary>
    public abstract class BaseControllerPointer : MonoBehaviour, IMixedRealityPointer
    {
        [SerializeField] private Handedness handedness = Handedness.None;
        [SerializeField] protected MixedRealityInputAction pointerAction = MixedRealityInputAction.None;
        [SerializeField] protected MixedRealityInputAction grabAction = MixedRealityInputAction.None;
        [SerializeField] private Transform raycastOrigin;

        public virtual IMixedRealityController Controller { get; set; }

        public IMixedRealityInputSource InputSourceParent { get; protected set; }

        public Handedness Handedness => Controller?.ControllerHandedness ?? handedness;

        public PointerBehavior Behavior { get; set; } = PointerBehavior.Default;

        public virtual bool IsInteractionEnabled => isActiveAndEnabled && Behavior != PointerBehavior.AlwaysOff;

        public Transform RaycastOrigin
        {
            get => raycastOrigin != null ? raycastOrigin : transform;
            set => raycastOrigin = value;
        }

        public virtual Vector3 Position => RaycastOrigin.position;

        public virtual Quaternion Rotation => RaycastOrigin.rotation;

        public IPointerResult Result { get; set; } = new PointerResult();

        protected virtual void Start()
        {
        }

        /// <summary>Whether the grab action goes to the focused object.</summary>
        public virtual bool ShouldGrabActionBeTriggered(GameObject focusedObject) => true;

        /// <summary>Whether the pointer action goes to the focused object.</summary>
        public virtual bool ShouldPointerActionBeTriggered(GameObject focusedObject) => true;
    }

    /// <summary>
    /// The pointer subclasses here, and the teleport pointers below, add nothing to
    /// BaseControllerPointer. Unlike the toolkit's pointers, they draw no line, cast no ray and
    /// find no focus, and they keep whatever Result is assigned to them.
    /// </summary>
    public class LinePointer : BaseControllerPointer
    {
    }

    public class ShellHandRayPointer : LinePointer
    {
    }

    public class SpherePointer : BaseControllerPointer
    {
    }

    public class PokePointer : BaseControllerPointer
    {
    }

    public class TouchPointer : BaseControllerPointer
    {
    }

    public abstract class BaseMousePointer : BaseControllerPointer
    {
        /// <summary>
        /// SetVisibility in this stub only records the flag; no cursor is shown or hidden.
        /// </summary>
        public bool IsVisible { get; private set; } = true;

        /// <summary>Shows or hides the pointer's cursor.</summary>
        protected virtual void SetVisibility(bool visible) => IsVisible = visible;
    }

    public class ScreenSpaceMousePointer : BaseMousePointer
    {
    }

    /// <summary>Finds pointers and sets their behaviour, per pointer type and hand.</summary>
    public static class PointerUtils
    {
        /// <summary>
        /// This stub searches the scene's active BaseControllerPointer objects and returns the
        /// first whose hand overlaps the given flags. The toolkit instead looks through the
        /// pointers of the input sources its input system has detected.
        /// </summary>
        public static T GetPointer<T>(Handedness handedness) where T : class, IMixedRealityPointer
        {
            foreach (T pointer in UnityEngine.Object.FindObjectsOfType<BaseControllerPointer>().OfType<T>())
                if (pointer is BaseControllerPointer basePointer && (basePointer.Handedness & handedness) != 0)
                    return pointer;
            return null;
        }

        /// <summary>
        /// This stub sets Behavior only on the pointers that are in the scene when it is called,
        /// inactive ones included. Pointers created later keep Default. In the toolkit, the focus
        /// provider's pointer mediator keeps the setting, so pointers that appear later also get
        /// it.
        /// </summary>
        public static void SetPointerBehavior<T>(PointerBehavior pointerBehavior, Handedness handedness = Handedness.Any) where T : class, IMixedRealityPointer
        {
            foreach (BaseControllerPointer pointer in UnityEngine.Object.FindObjectsOfType<BaseControllerPointer>(true))
                if (pointer is T && ((pointer.Handedness & handedness) != 0 || handedness == Handedness.Any))
                    pointer.Behavior = pointerBehavior;
        }
    }

    public static class HandPoseUtils
    {
        /// <summary>The hand of the pointer's controller, None without one.</summary>
        public static Handedness GetHandedness(IMixedRealityPointer pointer) => pointer?.Controller?.ControllerHandedness ?? Handedness.None;
    }

    /// <summary>Marks an object as grabbable by near interaction (the sphere pointer).</summary>
    public class NearInteractionGrabbable : MonoBehaviour
    {
        public bool ShowTetherWhenManipulating = true;
    }

    /// <summary>Tells the cursor what a handle does (move, rotate, scale) and along which axis.</summary>
    public class CursorContextInfo : MonoBehaviour
    {
        public enum CursorAction
        {
            None,
            Move,
            Rotate,
            Scale,
        }

        /// <summary>The axis names of the toolkit and the longer ones the app's copy of it added.</summary>
        public enum CursorAxis
        {
            X,
            Y,
            Z,
            AxisX = X,
            AxisY = Y,
            AxisZ = Z,
        }

        [SerializeField] private CursorAction currentCursorAction = CursorAction.None;
        [SerializeField] private CursorAxis currentCursorAxis = CursorAxis.X;

        public CursorAction CurrentCursorAction
        {
            get => currentCursorAction;
            set => currentCursorAction = value;
        }

        public CursorAxis CurrentCursorAxis
        {
            get => currentCursorAxis;
            set => currentCursorAxis = value;
        }
    }
}

namespace Microsoft.MixedReality.Toolkit.Input.Utilities
{
    /// <summary>Lets the toolkit's pointers reach a uGUI canvas (sets its world camera on demand).</summary>
    [RequireComponent(typeof(Canvas))]
    public class CanvasUtility : MonoBehaviour
    {
    }
}

namespace Microsoft.MixedReality.Toolkit.Teleport
{
    public class TeleportPointer : Input.LinePointer
    {
    }

    public class ParabolicTeleportPointer : TeleportPointer
    {
    }
}
