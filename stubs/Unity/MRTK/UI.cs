// Stand-in for the Mixed Reality Toolkit 2 UX components (namespaces Microsoft.MixedReality.Toolkit.UI, .UI.BoundsControl,
// .UI.BoundsControlTypes, .Utilities.Solvers, .Physics, .Experimental.UI), in the form of the app's copy of the toolkit
// (ObjectManipulator with its overridable handlers and fields). ObjectManipulator runs a plain manipulation from the
// pointer events it gets: one pointer moves and turns the object with it, two pointers scale it by their distance, the
// constraints on the object are applied, and the started/ended events are raised. Buttons, bounds and solvers keep what
// is set on them.
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.Physics;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace Microsoft.MixedReality.Toolkit.Physics
{
    /// <summary>Settings of the one-hand move.</summary>
    public class MoveLogic
    {
        public bool pointerPosIndependentOfHeadEnabled;
    }
}

namespace Microsoft.MixedReality.Toolkit.UI
{
    public class ManipulationEventData
    {
        public GameObject ManipulationSource { get; set; }
        public IMixedRealityPointer Pointer { get; set; }
        public bool IsNearInteraction { get; set; }
        public Vector3 PointerCentroid { get; set; }
        public Vector3 PointerVelocity { get; set; }
        public Vector3 PointerAngularVelocity { get; set; }
        /// <summary>True when the manipulation was ended by ForceEndManipulation.</summary>
        public bool Forced { get; set; }
    }

    [Serializable]
    public class ManipulationEvent : UnityEvent<ManipulationEventData> { }

    /// <summary>Base of the constraints ObjectManipulator applies to the pose it computes.</summary>
    public abstract class TransformConstraint : MonoBehaviour
    {
        protected MixedRealityTransform worldPoseOnManipulationStart;

        public abstract TransformFlags ConstraintType { get; }

        public virtual void Initialize(MixedRealityTransform worldPose) => worldPoseOnManipulationStart = worldPose;

        public abstract void ApplyConstraint(ref MixedRealityTransform transform);
    }

    /// <summary>Keeps the rotation about the chosen axes as it was when the manipulation started.</summary>
    public class RotationAxisConstraint : TransformConstraint
    {
        [SerializeField, EnumFlags] private AxisFlags constraintOnRotation = 0;

        public AxisFlags ConstraintOnRotation
        {
            get => constraintOnRotation;
            set => constraintOnRotation = value;
        }

        public override TransformFlags ConstraintType => TransformFlags.Rotate;

        public override void ApplyConstraint(ref MixedRealityTransform transform)
        {
            Quaternion startRotation = worldPoseOnManipulationStart?.Rotation ?? Quaternion.identity;
            Vector3 eulers = (transform.Rotation * Quaternion.Inverse(startRotation)).eulerAngles;
            if ((constraintOnRotation & AxisFlags.XAxis) != 0)
                eulers.x = 0;
            if ((constraintOnRotation & AxisFlags.YAxis) != 0)
                eulers.y = 0;
            if ((constraintOnRotation & AxisFlags.ZAxis) != 0)
                eulers.z = 0;
            transform.Rotation = Quaternion.Euler(eulers) * startRotation;
        }
    }

    /// <summary>Keeps the scale between a minimum and a maximum, relative to the scale at the start.</summary>
    public class MinMaxScaleConstraint : TransformConstraint
    {
        [SerializeField] private float scaleMinimum = 0.2f;
        [SerializeField] private float scaleMaximum = 2f;

        public float ScaleMinimum
        {
            get => scaleMinimum;
            set => scaleMinimum = value;
        }

        public float ScaleMaximum
        {
            get => scaleMaximum;
            set => scaleMaximum = value;
        }

        public override TransformFlags ConstraintType => TransformFlags.Scale;

        public override void ApplyConstraint(ref MixedRealityTransform transform)
        {
            Vector3 start = worldPoseOnManipulationStart?.Scale ?? Vector3.one;
            Vector3 scale = transform.Scale;
            transform.Scale = new Vector3(
                Mathf.Clamp(scale.x, start.x * scaleMinimum, start.x * scaleMaximum),
                Mathf.Clamp(scale.y, start.y * scaleMinimum, start.y * scaleMaximum),
                Mathf.Clamp(scale.z, start.z * scaleMinimum, start.z * scaleMaximum));
        }
    }

    /// <summary>
    /// Moves, rotates and scales its host from the pointers that grab it. Pointer down/dragged/up arrive through
    /// IMixedRealityPointerHandler; the handle methods are the steps of a manipulation, each overridable.
    /// </summary>
    public class ObjectManipulator : MonoBehaviour, IMixedRealityPointerHandler
    {
        [Flags]
        public enum ReleaseBehaviorType
        {
            KeepVelocity = 1 << 0,
            KeepAngularVelocity = 1 << 1,
        }

        [SerializeField] private Transform hostTransform;
        [SerializeField] private ManipulationHandFlags manipulationType = ManipulationHandFlags.OneHanded | ManipulationHandFlags.TwoHanded;
        [SerializeField] private bool allowFarManipulation = true;
        [SerializeField] private ReleaseBehaviorType releaseBehavior = ReleaseBehaviorType.KeepVelocity | ReleaseBehaviorType.KeepAngularVelocity;
        [SerializeField] private bool smoothingNear = true;
        [SerializeField] private bool useForcesForNearManipulation;
        [SerializeField] private ManipulationEvent onManipulationStarted = new ManipulationEvent();
        [SerializeField] private ManipulationEvent onManipulationEnded = new ManipulationEvent();
        [SerializeField] private ManipulationEvent onHoverEntered = new ManipulationEvent();
        [SerializeField] private ManipulationEvent onHoverExited = new ManipulationEvent();

        private readonly List<IMixedRealityPointer> m_Pointers = new List<IMixedRealityPointer>();
        private bool m_IsManipulationStarted;
        private Vector3 m_StartPointerPosition;
        private Quaternion m_StartPointerRotation;
        private Vector3 m_StartObjectPosition;
        private Quaternion m_StartObjectRotation;
        private float m_StartHandDistance;
        private Vector3 m_StartCentroid;

        protected Rigidbody rigidBody;
        protected MoveLogic moveLogic;
        protected bool wasKinematic;
        protected bool wasGravity;
        protected bool _allowToDragWithBothPointers;

        public Transform HostTransform
        {
            get => hostTransform != null ? hostTransform : transform;
            set => hostTransform = value;
        }

        public ManipulationHandFlags ManipulationType { get => manipulationType; set => manipulationType = value; }
        public bool AllowFarManipulation { get => allowFarManipulation; set => allowFarManipulation = value; }
        /// <summary>Whether a near (sphere) pointer may grab the object.</summary>
        public bool IsNearGrabAllowed { get; set; } = true;
        public ReleaseBehaviorType ReleaseBehavior { get => releaseBehavior; set => releaseBehavior = value; }
        public bool SmoothingNear { get => smoothingNear; set => smoothingNear = value; }
        public bool UseForcesForNearManipulation { get => useForcesForNearManipulation; set => useForcesForNearManipulation = value; }
        public float NearGrabVelocityMultiplier { get; set; } = 1f;
        public float NearGrabAngularVelocityMultiplier { get; set; } = 1f;
        public float SnapDistance { get; set; }
        public PhysicsMaterial PhysicMaterialOverride { get; set; }

        public ManipulationEvent OnManipulationStarted { get => onManipulationStarted; set => onManipulationStarted = value; }
        public ManipulationEvent OnManipulationEnded { get => onManipulationEnded; set => onManipulationEnded = value; }
        public ManipulationEvent OnHoverEntered { get => onHoverEntered; set => onHoverEntered = value; }
        public ManipulationEvent OnHoverExited { get => onHoverExited; set => onHoverExited = value; }

        public bool IsManipulating => m_IsManipulationStarted;

        /// <summary>The event data of the manipulation that started last.</summary>
        public ManipulationEventData LatestManipulationData { get; private set; }

        public Rigidbody RigidBody => rigidBody;

        /// <summary>The host's scale that two-hand scaling starts from.</summary>
        public Vector3 InitialScale { get; set; }

        /// <summary>Set once a two-hand gesture has passed the threshold and scales the object.</summary>
        public bool ScaleStarted { get; set; }

        protected virtual void Awake()
        {
            rigidBody = HostTransform.GetComponent<Rigidbody>();
            moveLogic = new MoveLogic();
            InitialScale = HostTransform.localScale;
        }

        /// <summary>How far (as a fraction) the hands must move apart before two-hand scaling up starts.</summary>
        protected virtual float TwoHandIncreaseScaleThreshhold() => 0f;

        /// <summary>How far (as a fraction) the hands must move together before two-hand scaling down starts.</summary>
        protected virtual float TwoHandDecreaseScaleThreshhold() => 0f;

        /// <summary>A target the object is homed onto while held; none by default.</summary>
        protected virtual Transform DepthHomingTarget() => null;

        private static bool IsNearPointer(IMixedRealityPointer pointer) => pointer is SpherePointer;

        public virtual void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            IMixedRealityPointer pointer = eventData.Pointer;
            if (eventData.used || pointer == null || m_Pointers.Contains(pointer))
                return;
            bool near = IsNearPointer(pointer);
            if ((!near && !allowFarManipulation) || (near && !IsNearGrabAllowed))
                return;
            m_Pointers.Add(pointer);
            if (m_Pointers.Count == 1 && (manipulationType & ManipulationHandFlags.OneHanded) != 0)
            {
                HandleOneHandMoveStarted();
                HandleManipulationStarted();
            }
            else if (m_Pointers.Count == 2 && (manipulationType & ManipulationHandFlags.TwoHanded) != 0)
            {
                HandleTwoHandManipulationStarted();
                if (!m_IsManipulationStarted)
                    HandleManipulationStarted();
            }
            eventData.Use();
        }

        public virtual void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
            if (!m_Pointers.Contains(eventData.Pointer) || !m_IsManipulationStarted)
                return;
            if (m_Pointers.Count == 1)
                HandleOneHandMoveUpdated();
            else
                HandleTwoHandManipulationUpdated();
            eventData.Use();
        }

        public virtual void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            if (!m_Pointers.Contains(eventData.Pointer))
                return;
            Vector3 grabPoint = GetPointersCentroid();
            m_Pointers.Remove(eventData.Pointer);
            if (m_Pointers.Count == 0)
            {
                if (m_IsManipulationStarted)
                    HandleManipulationEnded(grabPoint, Vector3.zero, Vector3.zero);
            }
            else if (m_Pointers.Count == 1)
            {
                HandleOneHandMoveStarted();
            }
            eventData.Use();
        }

        public virtual void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
        }

        /// <summary>Ends the manipulation in progress as if every pointer had let go.</summary>
        public void ForceEndManipulation()
        {
            if (m_IsManipulationStarted)
                HandleManipulationEnded(GetPointersCentroid(), Vector3.zero, Vector3.zero, true);
            m_Pointers.Clear();
        }

        public virtual void HandleManipulationStarted()
        {
            m_IsManipulationStarted = true;
            if (rigidBody != null)
            {
                wasKinematic = rigidBody.isKinematic;
                wasGravity = rigidBody.useGravity;
                rigidBody.isKinematic = !useForcesForNearManipulation;
                rigidBody.useGravity = false;
            }
            IMixedRealityPointer pointer = m_Pointers.FirstOrDefault();
            LatestManipulationData = new ManipulationEventData
            {
                ManipulationSource = gameObject,
                Pointer = pointer,
                IsNearInteraction = IsNearPointer(pointer),
                PointerCentroid = GetPointersCentroid(),
            };
            onManipulationStarted.Invoke(LatestManipulationData);
        }

        protected virtual void HandleManipulationEnded(Vector3 pointerGrabPoint, Vector3 pointerVelocity, Vector3 pointerAnglularVelocity, bool wasForced = false)
        {
            IMixedRealityPointer pointer = m_Pointers.FirstOrDefault() ?? LatestManipulationData?.Pointer;
            m_IsManipulationStarted = false;
            if (rigidBody != null)
            {
                rigidBody.isKinematic = wasKinematic;
                rigidBody.useGravity = wasGravity;
                if ((releaseBehavior & ReleaseBehaviorType.KeepVelocity) != 0)
                    rigidBody.velocity = pointerVelocity;
                if ((releaseBehavior & ReleaseBehaviorType.KeepAngularVelocity) != 0)
                    rigidBody.angularVelocity = pointerAnglularVelocity;
            }
            onManipulationEnded.Invoke(new ManipulationEventData
            {
                ManipulationSource = gameObject,
                Pointer = pointer,
                IsNearInteraction = IsNearPointer(pointer),
                PointerCentroid = pointerGrabPoint,
                PointerVelocity = pointerVelocity,
                PointerAngularVelocity = pointerAnglularVelocity,
                Forced = wasForced,
            });
        }

        public virtual void HandleOneHandMoveStarted()
        {
            IMixedRealityPointer pointer = m_Pointers[0];
            m_StartPointerPosition = pointer.Position;
            m_StartPointerRotation = pointer.Rotation;
            m_StartObjectPosition = HostTransform.position;
            m_StartObjectRotation = HostTransform.rotation;
            InitializeConstraints();
        }

        /// <summary>The object follows the pointer: moved by the pointer's move and turned by its turn.</summary>
        public virtual void HandleOneHandMoveUpdated()
        {
            IMixedRealityPointer pointer = m_Pointers[0];
            var target = new MixedRealityTransform(
                m_StartObjectPosition + (pointer.Position - m_StartPointerPosition),
                pointer.Rotation * Quaternion.Inverse(m_StartPointerRotation) * m_StartObjectRotation,
                HostTransform.localScale);
            ApplyTargetTransform(target);
        }

        public virtual void HandleTwoHandManipulationStarted()
        {
            m_StartHandDistance = Vector3.Distance(m_Pointers[0].Position, m_Pointers[1].Position);
            m_StartCentroid = GetPointersCentroid();
            m_StartObjectPosition = HostTransform.position;
            m_StartObjectRotation = HostTransform.rotation;
            InitializeConstraints();
        }

        /// <summary>The object moves with the pointers' centre and scales by their distance once past the thresholds.</summary>
        public virtual void HandleTwoHandManipulationUpdated()
        {
            Vector3 scale = HostTransform.localScale;
            if (m_StartHandDistance > 0)
            {
                float ratio = Vector3.Distance(m_Pointers[0].Position, m_Pointers[1].Position) / m_StartHandDistance;
                if (!ScaleStarted && (ratio >= 1f + TwoHandIncreaseScaleThreshhold() || ratio <= 1f - TwoHandDecreaseScaleThreshhold()))
                    ScaleStarted = true;
                if (ScaleStarted)
                    scale = InitialScale * ratio;
            }
            var target = new MixedRealityTransform(m_StartObjectPosition + (GetPointersCentroid() - m_StartCentroid), m_StartObjectRotation, scale);
            ApplyTargetTransform(target);
        }

        private Vector3 GetPointersCentroid()
        {
            if (m_Pointers.Count == 0)
                return HostTransform.position;
            Vector3 sum = Vector3.zero;
            foreach (IMixedRealityPointer pointer in m_Pointers)
                sum += pointer.Position;
            return sum / m_Pointers.Count;
        }

        private IEnumerable<TransformConstraint> Constraints() => GetComponents<TransformConstraint>().Where(c => c.enabled);

        private void InitializeConstraints()
        {
            var pose = new MixedRealityTransform(HostTransform);
            foreach (TransformConstraint constraint in Constraints())
                constraint.Initialize(pose);
        }

        private void ApplyTargetTransform(MixedRealityTransform target)
        {
            foreach (TransformFlags flag in new[] { TransformFlags.Scale, TransformFlags.Rotate, TransformFlags.Move })
                foreach (TransformConstraint constraint in Constraints())
                    if (constraint.ConstraintType == flag)
                        constraint.ApplyConstraint(ref target);
            HostTransform.position = target.Position;
            HostTransform.rotation = target.Rotation;
            HostTransform.localScale = target.Scale;
        }
    }

    /// <summary>The toolkit's general button/toggle state machine; only its enabled and toggled states are kept.</summary>
    public class Interactable : MonoBehaviour
    {
        public bool IsEnabled { get; set; } = true;
        public bool IsToggled { get; set; }
    }

    /// <summary>The HoloLens 2 style pressable button: its moving visuals.</summary>
    public class PressableButtonHoloLens2 : MonoBehaviour
    {
        [SerializeField] private GameObject compressableButtonVisuals;

        public GameObject CompressableButtonVisuals
        {
            get => compressableButtonVisuals;
            set => compressableButtonVisuals = value;
        }
    }

    /// <summary>The toolkit's legacy bounding box: its bounds collider and rotation events.</summary>
    public class BoundingBox : MonoBehaviour
    {
        [SerializeField] private BoxCollider boundsOverride;

        public BoxCollider BoundsOverride
        {
            get => boundsOverride;
            set => boundsOverride = value;
        }

        public UnityEvent RotateStarted = new UnityEvent();
        public UnityEvent RotateStopped = new UnityEvent();
    }
}

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes
{
    public enum FlattenModeType
    {
        DoNotFlatten = 0,
        FlattenX,
        FlattenY,
        FlattenZ,
        FlattenAuto,
    }
}

namespace Microsoft.MixedReality.Toolkit.UI.BoundsControl
{
    /// <summary>The toolkit's bounds control: handles around an object for moving, rotating and scaling it.</summary>
    public class BoundsControl : MonoBehaviour
    {
        /// <summary>The object under which the box and handles of the rig are created.</summary>
        public Transform RigRoot { get; private set; }

        protected virtual void Awake()
        {
            RigRoot = new GameObject("rigRoot").transform;
            RigRoot.SetParent(transform, false);
        }
    }

    /// <summary>How the box around the object looks.</summary>
    public class BoxDisplayConfiguration : ScriptableObject
    {
    }

    public abstract class PerAxisHandlesConfiguration : ScriptableObject
    {
        [SerializeField] private bool showHandleForX = true;
        [SerializeField] private bool showHandleForY = true;
        [SerializeField] private bool showHandleForZ = true;

        public bool ShowHandleForX { get => showHandleForX; set => showHandleForX = value; }
        public bool ShowHandleForY { get => showHandleForY; set => showHandleForY = value; }
        public bool ShowHandleForZ { get => showHandleForZ; set => showHandleForZ = value; }
    }

    public class TranslationHandlesConfiguration : PerAxisHandlesConfiguration
    {
    }

    public class RotationHandlesConfiguration : PerAxisHandlesConfiguration
    {
    }

    public class ScaleHandlesConfiguration : ScriptableObject
    {
        [SerializeField] private bool showScaleHandles = true;

        public bool ShowScaleHandles { get => showScaleHandles; set => showScaleHandles = value; }
    }
}

namespace Microsoft.MixedReality.Toolkit.Utilities.Solvers
{
    /// <summary>Drives the solvers on its object from a tracked target; the offsets and target are kept as set.</summary>
    public class SolverHandler : MonoBehaviour
    {
        public Transform TransformOverride { get; set; }
        public Vector3 AdditionalOffset { get; set; }
        public Vector3 AdditionalRotation { get; set; }
        public bool UpdateSolvers { get; set; } = true;
    }
}

namespace Microsoft.MixedReality.Toolkit.Experimental.UI
{
    // The toolkit's experimental UX; the scripts import the namespace but use none of its types.
    internal static class NamespacePlaceholder
    {
    }
}
