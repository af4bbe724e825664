/*
 * Builds a rig of collider handles under the target object, around a box collider's box, and turns
 * drags on those handles into scaling, rotating or moving the target. CreateRig clears the three
 * handle groups and fills them again: 8 corner scale handles and, for each axis that is shown and
 * not flattened, 4 edge rotation handles and 2 face move handles, each tagged with a
 * CursorContextInfo naming its action and axis. OnPointerDown takes the first pointer that hits a
 * rig handle and stores it with the target's start pose. OnPointerDragged works each step out from
 * that start pose, and OnPointerUp or Deactivate ends the drag through EndDrag. The Started and
 * Stopped events bracket each drag.
 */
using System;
using System.Collections.Generic;
using Microsoft.MixedReality.Toolkit.Input;
using Microsoft.MixedReality.Toolkit.UI.BoundsControl;
using Microsoft.MixedReality.Toolkit.UI.BoundsControlTypes;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using UnityEngine.Events;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    /// <summary>
    /// The app's bounds control: a box around a viewer with handles to scale it (corners), rotate
    /// it (edges) and move it (faces). Each handle drag proposes a scale, rotation or position,
    /// which the listeners of the Ready events may snap or limit before it is applied.
    /// </summary>
    public class BoundsControlOverride : MonoBehaviour, IMixedRealityPointerHandler, IMixedRealityFocusHandler
    {
        /// <summary>One kind of handle of the rig.</summary>
        public class HandleGroup
        {
            /// <summary>
            /// Handles is this same list, so a held reference sees each rebuild; only AddHandle
            /// fills it and only CreateRig clears it.
            /// </summary>
            internal readonly List<Transform> Items = new List<Transform>();

            public IReadOnlyList<Transform> Handles => Items;
        }

        /// <summary>
        /// When unset, the object this component is on is the one moved, turned and scaled (see
        /// Target).
        /// </summary>
        [SerializeField] private GameObject _target;
        /// <summary>
        /// When unset, the target's own BoxCollider is used; with neither, the rig is laid around a
        /// 1 × 1 × 1 box at the target's origin.
        /// </summary>
        [SerializeField] private BoxCollider _boundsOverride;
        /// <summary>
        /// Hides one axis's rotation and move handles, with FlattenAuto acting as FlattenZ; the
        /// corner handles are kept.
        /// </summary>
        [SerializeField] private FlattenModeType _flattenAxis = FlattenModeType.DoNotFlatten;
        [SerializeField] private BoxDisplayConfiguration _boxDisplayConfig;
        [SerializeField] private ScaleHandlesConfiguration _scaleHandlesConfig;
        [SerializeField] private RotationHandlesConfiguration _rotationHandlesConfig;
        [SerializeField] private TranslationHandlesConfiguration _translationHandlesConfig;
        /// <summary>
        /// Read only by GetMinTranslationDistance and GetMaxTranslationDistance, around the
        /// position where a move started.
        /// </summary>
        [SerializeField, Tooltip("How far the object may be moved from where a move starts, per axis.")]
        private Vector3 _maxTranslationDistance = new Vector3(100f, 100f, 100f);
        /// <summary>
        /// The edge length of each handle's box collider, in rig-local units, so it grows with the
        /// target's scale.
        /// </summary>
        [SerializeField] private float _handleSize = 0.04f;
        /// <summary>
        /// When false, the handles are hidden and OnPointerDown starts no drag.
        /// </summary>
        [SerializeField] private bool _active = true;

        /// <summary>
        /// Each Started event fires on a grab in OnPointerDown, and its Stopped pair fires in
        /// EndDrag, chosen by the handle's action; any action other than Scale and Rotate counts as
        /// translate.
        /// </summary>
        public UnityEvent ScaleStarted = new UnityEvent();
        public UnityEvent ScaleStopped = new UnityEvent();
        public UnityEvent RotateStarted = new UnityEvent();
        public UnityEvent RotateStopped = new UnityEvent();
        public UnityEvent TranslateStarted = new UnityEvent();
        public UnityEvent TranslateStopped = new UnityEvent();

        /// <summary>A scale is proposed (the listeners call ApplyScale with the one to use).</summary>
        public event Action<Vector3, IMixedRealityPointer> OnScalingReady;
        /// <summary>A rotation is proposed: the object's rotation as an angle about an axis through a point (the listeners may set ConstraintRotation).</summary>
        public event Action<Vector3, Vector3, float, IMixedRealityPointer> OnRotationReady;
        /// <summary>A position is proposed (the listeners may set ConstraintTranslate).</summary>
        public event Action<Vector3, IMixedRealityPointer> OnTranslationReady;
        /// <summary>
        /// Receives the grabbed handle's CursorContextInfo, before the Started event fires.
        /// </summary>
        public event Action<CursorContextInfo> OnHandleGrabbed;
        public event Action OnHandleReleased;
        /// <summary>
        /// Raised after a rebuild from Start or from a new BoundsOverride, but not after
        /// Deactivate.
        /// </summary>
        public event Action OnRigUpdated;
        /// <summary>A pointer came near the box (true when a hand is close).</summary>
        public event Action<bool> OnPointerEnter;
        public event Action OnPointerExit;

        /// <summary>
        /// Each group keeps handles in the order they were added: corners by bit pattern, then axis
        /// handles for X, Y and Z in turn.
        /// </summary>
        private readonly HandleGroup _scaleHandles = new HandleGroup();
        private readonly HandleGroup _rotationHandles = new HandleGroup();
        private readonly HandleGroup _translationHandles = new HandleGroup();
        /// <summary>
        /// Null until the first CreateRig; it is the parent of every handle and is destroyed and
        /// replaced on each rebuild.
        /// </summary>
        private Transform _rigRoot;

        /// <summary>
        /// Non-null only while a drag is in progress; it blocks further grabs, and only events from
        /// this pointer drag or release the handle.
        /// </summary>
        private IMixedRealityPointer _pointer;
        private CursorContextInfo _grabbedHandle;
        /// <summary>
        /// The pointer position and target pose at grab time; every drag step is computed from
        /// these, so changes do not build up from frame to frame.
        /// </summary>
        private Vector3 _startPointer;
        private Vector3 _startPosition;
        private Quaternion _startRotation;
        private Vector3 _startScale;

        public GameObject Target => _target != null ? _target : gameObject;

        /// <summary>The collider whose box the rig is built around (the target's own when none is set).</summary>
        public BoxCollider BoundsOverride
        {
            get => _boundsOverride;
            set
            {
                // The rig is built again only for another collider (its listeners set the same one from their rig update).
                if (_boundsOverride == value)
                {
                    return;
                }
                _boundsOverride = value;
                // Rebuilding destroys the old handles and raises OnRigUpdated.
                CreateRig();
            }
        }

        public bool Active
        {
            get => _active;
            set
            {
                // Before Start there is no rig yet; CreateRig applies _active when it builds one.
                _active = value;
                if (_rigRoot != null)
                {
                    _rigRoot.gameObject.SetActive(value);
                }
            }
        }

        /// <summary>
        /// These setters only store the values; the rig shows them on its next rebuild, through
        /// Deactivate or a new BoundsOverride.
        /// </summary>
        public FlattenModeType FlattenAxis { get => _flattenAxis; set => _flattenAxis = value; }
        public BoxDisplayConfiguration BoxDisplayConfig { get => _boxDisplayConfig; set => _boxDisplayConfig = value; }
        public ScaleHandlesConfiguration ScaleHandlesConfig { get => _scaleHandlesConfig; set => _scaleHandlesConfig = value; }
        public RotationHandlesConfiguration RotationHandlesConfig { get => _rotationHandlesConfig; set => _rotationHandlesConfig = value; }
        public TranslationHandlesConfiguration TranslationHandlesConfig { get => _translationHandlesConfig; set => _translationHandlesConfig = value; }

        /// <summary>The rotation to apply for the rotation being proposed.</summary>
        public MixedRealityTransform ConstraintRotation { get; set; }

        /// <summary>The position to apply for the move being proposed.</summary>
        public MixedRealityTransform ConstraintTranslate { get; set; }

        /// <summary>
        /// Null until the first rig is built.
        /// </summary>
        public Transform GetRigRoot => _rigRoot;
        public HandleGroup GetScaleHandles => _scaleHandles;
        public HandleGroup GetRotationHandles => _rotationHandles;
        public HandleGroup GetTranslationHandles => _translationHandles;

        /// <summary>The lowest corner of the space a move may reach (from where the move started).</summary>
        public Vector3 GetMinTranslationDistance => _startPosition - _maxTranslationDistance;
        /// <summary>
        /// For a move started at (1, 0, 0) with the default 100 per axis, the range runs from (-99,
        /// -100, -100) to (101, 100, 100).
        /// </summary>
        public Vector3 GetMaxTranslationDistance => _startPosition + _maxTranslationDistance;

        /// <summary>
        /// The rig may already exist if BoundsOverride was set before Start.
        /// </summary>
        private void Start()
        {
            if (_rigRoot == null)
            {
                CreateRig();
            }
        }

        /// <summary>
        /// Ends a handle drag in progress and builds the rig again from the current bounds and handle settings,
        /// without telling the rig's listeners: they call this from their rig update.
        /// </summary>
        public void Deactivate()
        {
            // The drag is ended first, so the Stopped events and OnHandleReleased still fire for a
            // drag that is cut short.
            if (_grabbedHandle != null)
            {
                EndDrag();
            }
            CreateRig(notify: false);
        }

        /// <summary>The scale the listeners settled on for the scaling in progress.</summary>
        public void ApplyScale(Vector3 scale, bool isSnapping)
        {
            // isSnapping has no effect here; the scale goes straight to localScale.
            Target.transform.localScale = scale;
        }

        /// <summary>Whether turning the box by the angle about the axis through the point would run it into another collider.</summary>
        public bool RotationCollisionDetection(Vector3 point, Vector3 axis, float angle)
        {
            // Uses the same box the rig was built around.
            var box = _boundsOverride != null ? _boundsOverride : Target.GetComponent<BoxCollider>();
            if (box == null)
            {
                return false;
            }
            // The angle and axis describe the target's whole rotation, as OnRotationReady passes
            // it, so the current rotation is undone before the proposed one turns the box centre
            // around the point.
            var rotation = Quaternion.AngleAxis(angle, axis);
            var center = box.transform.TransformPoint(box.center);
            var rotatedCenter = point + rotation * Quaternion.Inverse(Target.transform.rotation) * (center - point);
            // Half extents in world size, from the collider's size and its object's lossy scale.
            var halfExtents = Vector3.Scale(box.size, box.transform.lossyScale) * 0.5f;
            foreach (var hit in Physics.OverlapBox(rotatedCenter, halfExtents, rotation))
            {
                // Only solid colliders count, other than the box itself and outside the target's
                // own hierarchy; the first such hit ends the check.
                if (hit != box && !hit.transform.IsChildOf(Target.transform) && !hit.isTrigger)
                {
                    return true;
                }
            }
            return false;
        }

        private void CreateRig(bool notify = true)
        {
            // Destroy takes effect at the end of the frame, so the lists are cleared now to hold
            // only the new handles.
            if (_rigRoot != null)
            {
                Destroy(_rigRoot.gameObject);
            }
            _scaleHandles.Items.Clear();
            _rotationHandles.Items.Clear();
            _translationHandles.Items.Clear();
            _rigRoot = new GameObject("rigRoot").transform;
            // With worldPositionStays false the rig sits at the target's origin, so handle
            // positions are in the target's local space.
            _rigRoot.SetParent(Target.transform, false);

            var box = _boundsOverride != null ? _boundsOverride : Target.GetComponent<BoxCollider>();
            var center = box != null ? box.center : Vector3.zero;
            var extents = (box != null ? box.size : Vector3.one) * 0.5f;

            // A missing configuration shows the scale handles.
            if (_scaleHandlesConfig == null || _scaleHandlesConfig.ShowScaleHandles)
            {
                for (int corner = 0; corner < 8; corner++)
                {
                    // Each bit of corner picks a sign: corner 5 (binary 101) gives (1, -1, 1), the
                    // +X, -Y, +Z corner.
                    var direction = new Vector3((corner & 1) == 0 ? -1 : 1, (corner & 2) == 0 ? -1 : 1, (corner & 4) == 0 ? -1 : 1);
                    // Every corner handle is tagged with axis X; scaling uses only the pointer's
                    // distance, not the axis.
                    AddHandle(_scaleHandles, "scale", center + Vector3.Scale(direction, extents), CursorContextInfo.CursorAction.Scale, CursorContextInfo.CursorAxis.X);
                }
            }
            AddAxisHandles(_rotationHandles, "rotate", _rotationHandlesConfig, center, extents, CursorContextInfo.CursorAction.Rotate, true);
            AddAxisHandles(_translationHandles, "move", _translationHandlesConfig, center, extents, CursorContextInfo.CursorAction.Move, false);
            _rigRoot.gameObject.SetActive(_active);
            if (notify)
            {
                OnRigUpdated?.Invoke();
            }
        }

        /// <summary>Rotation handles sit on the middle of the edges around their axis; move handles on the faces along it.</summary>
        private void AddAxisHandles(HandleGroup group, string name, PerAxisHandlesConfiguration config, Vector3 center, Vector3 extents,
            CursorContextInfo.CursorAction action, bool onEdges)
        {
            var axes = new[] { CursorContextInfo.CursorAxis.X, CursorContextInfo.CursorAxis.Y, CursorContextInfo.CursorAxis.Z };
            foreach (var axis in axes)
            {
                // Without a configuration, all three axes are shown.
                bool shown = config == null || (axis == CursorContextInfo.CursorAxis.X ? config.ShowHandleForX
                    : axis == CursorContextInfo.CursorAxis.Y ? config.ShowHandleForY : config.ShowHandleForZ);
                if (!shown || IsFlattened(axis))
                {
                    continue;
                }
                var along = AxisVector(axis);
                // side and other span the plane across the axis: up and forward for X, right and
                // back for Y, and right and up for Z.
                var side = axis == CursorContextInfo.CursorAxis.X ? Vector3.up : Vector3.right;
                var other = Vector3.Cross(along, side);
                for (int i = 0; i < 4; i++)
                {
                    var sign1 = (i & 1) == 0 ? -1f : 1f;
                    var sign2 = (i & 2) == 0 ? -1f : 1f;
                    // Rotation handles sit at the four sign pairs of side and other, which are the
                    // midpoints of the edges parallel to the axis. Move handles sit at the face
                    // centres, with i 0 and 1 on +axis and i 2 and 3 on -axis.
                    var position = onEdges
                        ? center + Vector3.Scale(side * sign1 + other * sign2, extents)
                        : center + Vector3.Scale((i < 2 ? along : -along), extents);
                    // Odd i are dropped for move handles, leaving i 0 and 2: one handle per face,
                    // so two per axis.
                    if (!onEdges && i % 2 == 1)
                    {
                        continue;
                    }
                    AddHandle(group, name, position, action, axis);
                }
            }
        }

        private bool IsFlattened(CursorContextInfo.CursorAxis axis)
        {
            switch (_flattenAxis)
            {
                case FlattenModeType.FlattenX:
                    return axis == CursorContextInfo.CursorAxis.X;
                case FlattenModeType.FlattenY:
                    return axis == CursorContextInfo.CursorAxis.Y;
                case FlattenModeType.FlattenZ:
                case FlattenModeType.FlattenAuto:
                    return axis == CursorContextInfo.CursorAxis.Z;
                default:
                    return false;
            }
        }

        private void AddHandle(HandleGroup group, string name, Vector3 localPosition, CursorContextInfo.CursorAction action, CursorContextInfo.CursorAxis axis)
        {
            // Handle names count within their group; for example, rotateHandle_0 to
            // rotateHandle_11 when no axis is hidden.
            var handle = new GameObject($"{name}Handle_{group.Items.Count}");
            handle.transform.SetParent(_rigRoot, false);
            handle.transform.localPosition = localPosition;
            var collider = handle.AddComponent<BoxCollider>();
            collider.size = Vector3.one * _handleSize;
            // OnPointerDown reads a handle's action and axis through this component.
            var info = handle.AddComponent<CursorContextInfo>();
            info.CurrentCursorAction = action;
            info.CurrentCursorAxis = axis;
            group.Items.Add(handle.transform);
        }

        private static Vector3 AxisVector(CursorContextInfo.CursorAxis axis)
        {
            return axis == CursorContextInfo.CursorAxis.X ? Vector3.right : axis == CursorContextInfo.CursorAxis.Y ? Vector3.up : Vector3.forward;
        }

        public void OnPointerDown(MixedRealityPointerEventData eventData)
        {
            // Ignored while inactive, while another pointer holds a handle, and for events without
            // a pointer.
            if (!_active || _pointer != null || eventData.Pointer == null)
            {
                return;
            }
            var handle = eventData.Pointer.Result?.Details.Object;
            // Only a hit object inside this rig that has a CursorContextInfo starts a drag;
            // anything else returns without using the event, so other handlers still receive it.
            var info = handle != null && _rigRoot != null && handle.transform.IsChildOf(_rigRoot) ? handle.GetComponent<CursorContextInfo>() : null;
            if (info == null)
            {
                return;
            }
            _pointer = eventData.Pointer;
            _grabbedHandle = info;
            _startPointer = _pointer.Position;
            // World position and rotation are kept but local scale, matching how each is applied
            // during the drag.
            _startPosition = Target.transform.position;
            _startRotation = Target.transform.rotation;
            _startScale = Target.transform.localScale;
            OnHandleGrabbed?.Invoke(info);
            switch (info.CurrentCursorAction)
            {
                case CursorContextInfo.CursorAction.Scale:
                    ScaleStarted.Invoke();
                    break;
                case CursorContextInfo.CursorAction.Rotate:
                    RotateStarted.Invoke();
                    break;
                default:
                    TranslateStarted.Invoke();
                    break;
            }
            // Using the event keeps other handlers from acting on the same press.
            eventData.Use();
        }

        public void OnPointerDragged(MixedRealityPointerEventData eventData)
        {
            if (_pointer == null || eventData.Pointer != _pointer)
            {
                return;
            }
            var target = Target.transform;
            var pointer = _pointer.Position;
            switch (_grabbedHandle.CurrentCursorAction)
            {
                case CursorContextInfo.CursorAction.Scale:
                {
                    // Scales uniformly by the ratio of the pointer's current distance from the
                    // target's position to its distance at grab: grabbed 0.5 away and dragged to
                    // 0.75 gives 1.5, so a start scale of (1, 1, 1) becomes (1.5, 1.5, 1.5). A
                    // grab almost on the position keeps the factor at 1, avoiding a division by
                    // zero.
                    float start = Vector3.Distance(_startPointer, _startPosition);
                    float factor = start < 1e-5f ? 1f : Vector3.Distance(pointer, _startPosition) / start;
                    var scale = _startScale * factor;
                    // When there are listeners, nothing is applied here; they are expected to call
                    // ApplyScale.
                    if (OnScalingReady != null)
                    {
                        OnScalingReady(scale, _pointer);
                    }
                    else
                    {
                        ApplyScale(scale, false);
                    }
                    break;
                }
                case CursorContextInfo.CursorAction.Rotate:
                {
                    // The handle's local axis as it was at grab, taken into world space, so the
                    // axis does not turn with the object during the drag.
                    var axis = _startRotation * AxisVector(_grabbedHandle.CurrentCursorAxis);
                    var from = Vector3.ProjectOnPlane(_startPointer - _startPosition, axis);
                    var to = Vector3.ProjectOnPlane(pointer - _startPosition, axis);
                    // The pointer's start and current offsets are both projected onto the plane
                    // across the axis, and the signed angle between them is added to the start
                    // rotation: a pointer moved a quarter turn around the axis turns the target 90
                    // degrees from where it began.
                    var rotation = Quaternion.AngleAxis(Vector3.SignedAngle(from, to, axis), axis) * _startRotation;
                    // The whole resulting rotation, not just this step, goes out as an angle and
                    // axis, which is the form RotationCollisionDetection takes.
                    rotation.ToAngleAxis(out float angle, out Vector3 worldAxis);
                    // Set before the event, so the proposed rotation stands when no listener
                    // changes it.
                    ConstraintRotation = MixedRealityTransform.NewRotate(rotation);
                    OnRotationReady?.Invoke(_startPosition, worldAxis, angle, _pointer);
                    target.rotation = ConstraintRotation.Rotation;
                    break;
                }
                default:
                {
                    var axis = _startRotation * AxisVector(_grabbedHandle.CurrentCursorAxis);
                    // Only the pointer's motion along the handle's axis counts: with an unrotated
                    // target and an X handle, a pointer move of (0.2, 0.1, 0) puts the target 0.2
                    // along X from its start.
                    var position = _startPosition + Vector3.Project(pointer - _startPointer, axis);
                    // Set before the event so listeners may replace it; whatever it holds
                    // afterwards is applied.
                    ConstraintTranslate = MixedRealityTransform.NewTranslate(position);
                    OnTranslationReady?.Invoke(position, _pointer);
                    target.position = ConstraintTranslate.Position;
                    break;
                }
            }
            eventData.Use();
        }

        public void OnPointerUp(MixedRealityPointerEventData eventData)
        {
            // Only the pointer that grabbed the handle ends the drag.
            if (_pointer == null || eventData.Pointer != _pointer)
            {
                return;
            }
            EndDrag();
            eventData.Use();
        }

        /// <summary>
        /// A click does nothing; handles act through press, drag and release.
        /// </summary>
        public void OnPointerClicked(MixedRealityPointerEventData eventData)
        {
        }

        private void EndDrag()
        {
            // The action is read and the drag state cleared before any event fires, so listeners
            // see no drag in progress and may start another drag or call Deactivate.
            var action = _grabbedHandle.CurrentCursorAction;
            _pointer = null;
            _grabbedHandle = null;
            switch (action)
            {
                case CursorContextInfo.CursorAction.Scale:
                    ScaleStopped.Invoke();
                    break;
                case CursorContextInfo.CursorAction.Rotate:
                    RotateStopped.Invoke();
                    break;
                default:
                    TranslateStopped.Invoke();
                    break;
            }
            OnHandleReleased?.Invoke();
        }

        void IMixedRealityFocusHandler.OnFocusEnter(FocusEventData eventData)
        {
            OnPointerEnter?.Invoke(false);
        }

        void IMixedRealityFocusHandler.OnFocusExit(FocusEventData eventData)
        {
            OnPointerExit?.Invoke();
        }
    }
}
