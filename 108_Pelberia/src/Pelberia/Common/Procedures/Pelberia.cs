using System;
using System.Collections.Generic;
using System.Text;
using Pelberia.Common.Highlighting;
using Pelberia.Common.JsonEditor;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Describes all tracker fields which represents a transform which can be used with RTGizmo
    /// </summary>
    public class TrackerInfo
    {
        /// <summary>
        /// An optional function to determine the child to display. This can be used to match a conditional field, e.g. display the World or Custom offset marker
        /// </summary>
        public Func<TrackerInfo, TrackerInfo> ConditionalChildInfo;

        /// <summary>
        /// An optional child transform or gizmo which can represent complete set up transform
        /// </summary>
        public TrackerInfo ChildInfo;

        /// <summary>
        /// Parent tracker of all other properties
        /// </summary>
        public TypeInstanceTracker MainTracker;

        /// <summary>
        /// Fallback duration used when no duration field is set through SetProgressIndicatorData.
        /// </summary>
        public float ProgressDefaultDuration = 0.5f;
        public ProgressIndicatorIcon ProgressCustomIcon = ProgressIndicatorIcon.Press;

        /// <summary>
        /// simplified tracker info, where only scale is made active
        /// </summary>
        public bool ScaleOnly = false;

        /// <summary>
        /// Tracker to display target objects name - usually not settable - usually active/child fields are disabled if target defined
        /// </summary>
        public TypeInstanceTracker TargetNameTracker;

        /// <summary>
        /// Tracker to position target objects
        /// </summary>
        public TypeInstanceTracker PositionTracker;

        /// <summary>
        /// Tracker to decide of position tracker is a relative position or absolute position
        /// </summary>
        public TypeInstanceTracker PositionRelativeTracker;

        /// <summary>
        /// Tracker to describe an axis
        /// </summary>
        public TypeInstanceTracker AxisTracker;

        /// <summary>
        /// Tracker to describe distance along axis
        /// </summary>
        public TypeInstanceTracker DistanceTracker;

        /// <summary>
        /// rotation tracker
        /// </summary>
        public TypeInstanceTracker RotationTracker;

        /// <summary>
        /// Tracker to decide of rotation tracker is a relative rotation or absolute rotation
        /// </summary>
        public TypeInstanceTracker RotationRelativeTracker;

        /// <summary>
        /// Reference the main grabbed objects rotation value to set child rotation relative to grabbed objects position
        /// </summary>
        public TypeInstanceTracker MainRotationTracker;

        /// <summary>
        /// Target the manipulated rotation of the rotation tracker target
        /// </summary>
        public TypeInstanceTracker RotationTargetTracker;

        /// <summary>
        /// Set from the invert argument of SetRotation; it defaults to false.
        /// </summary>
        public bool SimpleInvertedRotation;

        /// <summary>
        /// Override rotation reference, which is used to calculate the rotation
        /// otherwise manipulated objects' parent is used
        /// </summary>
        public Transform OverrideRotationReference;

        public TypeInstanceTracker ScaleTracker;

        public TypeInstanceTracker ScaleRelativeTracker;

        public TypeInstanceTracker ColliderSizeTracker;

        public TypeInstanceTracker ColliderTracker;

        public bool ReadOnlyColliderSize;

        public Collider SpecificCollider;

        public TypeInstanceTracker HandPoseTracker;

        public bool HandPoseRight;

        public GameObject CustomTarget;

        public TypeInstanceTracker CustomParentTracker;

        public bool ParentToManipulatedObjectsParent = false;

        public GameObject ColliderObject;

        public ColliderDescription.ColliderType ColliderPrimitive;

        public ProcedureEditViewSync.HandleFilter ShowHandleFunc;

        public ProcedureEditViewSync.UpdateTrackerTransformFunc UpdateTrackerTransformFunc;
        public ProcedureEditViewSync.UpdateComponentTransformFunc UpdateComponentTransformFunc;

        public ProcedureEditViewSync.UpdateTrackerColliderFunc UpdateTrackerColliderFunc;
        public ProcedureEditViewSync.UpdateComponentColliderFunc UpdateComponentColliderFunc;

        public TransformValueSet StartTransformValueSet;

        public ProcedureReferenceManager.CachedPosition OriginalValue;

        public TypeInstanceTracker UseOriginalTracker;

        public RTG.GizmoSpace? ForceGizmoSpace = null;

        public bool ShowHighlight = false;
        public bool ShowAsOutline = false;

        public TypeInstanceTracker HighlightOffsetTracker;
        public TypeInstanceTracker ProgressOffsetTracker;
        public TypeInstanceTracker ProgressHeightOffsetTracker;
        public TypeInstanceTracker ProgressIconTracker;
        public TypeInstanceTracker ProgressDurationTracker;
        public bool UseSocketParent;

        public TrackerInfo(TypeInstanceTracker mainTracker, bool lookForDefaults = true)
        {
            MainTracker = mainTracker;
            // Binds fields by convention name; a child that does not exist leaves its tracker as
            // whatever FindChildNamed returns for a missing name.
            if (lookForDefaults)
            {
                SetTarget("Target");
                SetPosition("Position", "IsRelativePosition");
                SetRotation("Rotation", "IsRelativeRotation");
                SetScale("Scale");
                SetOriginalOption("ToOriginalPosition");
            }
        }

        public override string ToString()
        {
            StringBuilder sb = new StringBuilder();
            // Multi-line dump for logging; missing trackers print as "null" rather than throwing.
            sb.Append(base.ToString());
            sb.Append("\n Target " + (MainTracker?.ToString() ?? "null"));
            sb.Append("\n TargetName " + (TargetNameTracker?.ToString() ?? "null"));
            sb.Append("\n Position " + (PositionTracker?.ToString() ?? "null"));
            sb.Append("\n Rotation " + (RotationTracker?.ToString() ?? "null"));
            sb.Append("\n Child " + (ChildInfo?.ToString() ?? "null"));
            return sb.ToString();
        }

        public void SetCustomChild(TrackerInfo childInfo)
        {
            ChildInfo = childInfo;
        }

        public void SetOriginalOption(string originalOptionName)
        {
            UseOriginalTracker = MainTracker.FindChildNamed(originalOptionName);
        }

        public void SetScale(string scale)
        {
            ScaleTracker = MainTracker.FindChildNamed(scale);
            // The relative-scale flag is always looked up by this fixed name, whatever scale name
            // is passed.
            ScaleRelativeTracker = MainTracker.FindChildNamed("IsRelativeScale");
        }

        public void SetUniformScale(string diameter)
        {
            // A diameter is treated as a plain scale field here.
            SetScale(diameter);
        }

        public void SetRotation(string rotation, string isRelativeRotation = null, bool invert = false,
            Transform rotationReference = null, string mainRotation = null, string targetName = null)
        {
            RotationTracker = MainTracker.FindChildNamed(rotation);
            // Optional names default to null and are passed to FindChildNamed as they are.
            MainRotationTracker = MainTracker.FindChildNamed(mainRotation);
            RotationTargetTracker = MainTracker.FindChildNamed(targetName);
            RotationRelativeTracker = MainTracker.FindChildNamed(isRelativeRotation);
            SimpleInvertedRotation = invert;
            OverrideRotationReference = rotationReference;
        }

        public void SetColliderSize(string colliderSize)
        {
            ColliderSizeTracker = MainTracker.FindChildNamed(colliderSize);
        }

        public void SetPosition(string position, string isRelative = null)
        {
            PositionTracker = MainTracker.FindChildNamed(position);
            PositionRelativeTracker = MainTracker.FindChildNamed(isRelative);
        }

        public void SetAxisAndDistance(string axis, string distance)
        {
            AxisTracker = MainTracker.FindChildNamed(axis);
            DistanceTracker = MainTracker.FindChildNamed(distance);
        }

        public void SetTarget(string targetName)
        {
            TargetNameTracker = MainTracker.FindChildNamed(targetName);
        }

        public void SetHandleFilterFunc(ProcedureEditViewSync.HandleFilter filterFunc)
        {
            ShowHandleFunc = filterFunc;
        }

        public void SetUpdateComponentFunc(ProcedureEditViewSync.UpdateComponentTransformFunc updateFunc)
        {
            UpdateComponentTransformFunc = updateFunc;
        }

        public void SetUpdateTrackerFunc(ProcedureEditViewSync.UpdateTrackerTransformFunc updateFunc)
        {
            UpdateTrackerTransformFunc = updateFunc;
        }

        public void SetUpdateColliderComponentFunc(ProcedureEditViewSync.UpdateComponentColliderFunc updateFunc)
        {
            UpdateComponentColliderFunc = updateFunc;
        }

        public void SetUpdateColliderTrackerFunc(ProcedureEditViewSync.UpdateTrackerColliderFunc updateFunc)
        {
            UpdateTrackerColliderFunc = updateFunc;
        }

        public void GrabStartValues(GameObject go)
        {
            if (go == null)
            {
                StartTransformValueSet = null;
                return;
            }

            // Local values, so later relative sets compare against the parent space and not the
            // world.
            StartTransformValueSet = new TransformValueSet(go.transform); // local transform
        }

        public bool KeepPositionInSync = false;
        public bool KeepRotationInSync = false;

        public Transform HandEmulatorParentObject;

        public void SetGrabPoint(TypeInstanceTracker tracker, List<TypeInstanceTracker> selectedChildren,
            Transform customParent = null)
        {
            // Fewer than two selected children leaves ChildInfo unchanged.
            if (selectedChildren.Count < 2)
            {
                return;
            }

            // more than one child, expect handPose object (Left,Right), position and rotation child

            bool right = selectedChildren[0].LocalId.ToLower()
                .Contains("right");

            Debug.Log("Selected child " + selectedChildren[0].LocalId + " right " + right);

            // The second child holds the pose, with its own position and rotation fields.
            TrackerInfo handPoseInfo = new TrackerInfo(selectedChildren[1]);
            handPoseInfo.SetPosition("Position");
            handPoseInfo.SetRotation("Rotation");
            handPoseInfo.SetHandPose("HandPoseType", right);
            handPoseInfo.HandEmulatorParentObject = customParent;
            SetCustomChild(handPoseInfo);
        }


        /// <summary>
        /// Set main collider description
        /// </summary>
        /// <param name="tracker"></param>
        /// <param name="colliderObject"></param>
        /// <param name="colliderCenterObject">If specified, this is the object, that has the custom transform. Use this with object that have a center offset, like user field of view which start at camera position with an offset (or in the case of capsule hand grabbing, grab points would be child of a capsule size indicator) but e.g. gizmo handle is the child transform requiring the gizmo to be offset from the capsule object</param>
        /// <param name="colliderPrimitive"></param>
        public void SetColliderDescription(TypeInstanceTracker tracker, GameObject colliderObject,
            GameObject colliderCenterObject, ColliderDescription.ColliderType colliderPrimitive)
        {
            ColliderObject = colliderObject;
            ColliderTracker = tracker;
            // The center object becomes the custom target, so it replaces any earlier
            // SetCustomTarget value.
            CustomTarget = colliderCenterObject;
            ColliderPrimitive = colliderPrimitive;
        }

        public void SetCustomTarget(GameObject customTarget)
        {
            CustomTarget = customTarget;
        }

        public void SetCustomParent(string customParent)
        {
            CustomParentTracker = MainTracker.FindChildNamed(customParent);
        }

        private void SetHandPose(string handPose, bool right)
        {
            HandPoseTracker = MainTracker.FindChildNamed(handPose);
            HandPoseRight = right;

            // Hand poses turn on position and rotation syncing, and nothing shown here turns it
            // off again.
            KeepPositionInSync = true;
            KeepRotationInSync = true;
        }

        public void SetProgressIndicatorData(string highlightOffset, string progressIndicatorOffset,
            string progressIndicatorHeightOffset, string progressIndicatorIcon, string duration,
            float defaultDuration, bool useSocketParent, ProgressIndicatorIcon customIcon)
        {
            HighlightOffsetTracker = MainTracker.FindChildNamed(highlightOffset);
            ProgressOffsetTracker = MainTracker.FindChildNamed(progressIndicatorOffset);
            ProgressHeightOffsetTracker = MainTracker.FindChildNamed(progressIndicatorHeightOffset);
            ProgressIconTracker = MainTracker.FindChildNamed(progressIndicatorIcon);
            ProgressDurationTracker = MainTracker.FindChildNamed(duration);
            ProgressDefaultDuration = defaultDuration;
            UseSocketParent = useSocketParent;
            ProgressCustomIcon = customIcon;
        }

        public TypeInstanceTracker BoundsTracker;

        public void SetBounds(string boundsName)
        {
            BoundsTracker = MainTracker.FindChildNamed(boundsName);
        }

        public void SetSpecificCollider(Collider specificCollider)
        {
            SpecificCollider = specificCollider;
        }
    }

    public class TransformValueSet
    {
        public Vector3 Pos = Vector3.zero;
        public Vector3 Euler = Vector3.zero;
        public Vector3 Scale = Vector3.one;
        public Quaternion Rotation = Quaternion.identity;

        /// <summary>
        /// record local values
        /// </summary>
        /// <param name="t"></param>
        public TransformValueSet(Transform t, bool useWorld = false)
        {
            if (useWorld)
            {
                Pos = t.position;
                Euler = t.eulerAngles;
                Scale = t.lossyScale;
                Rotation = t.rotation;
            }
            else
            {
                Pos = t.localPosition;
                Euler = t.localEulerAngles;
                Scale = t.localScale;
                Rotation = t.localRotation;
            }
        }

        private TransformValueSet()
        {
        }
        
        public TransformValueSet GetRelativeSetUselessScale(TransformValueSet oldSet)
        {
            TransformValueSet set = GetRelativeSet(oldSet);
            // Gives a difference of scales, e.g. 2 minus 1.5 is 0.5, and not the ratio
            // GetRelativeSet computes.
            set.Scale = Scale - oldSet.Scale;
            return set;
        }

        public TransformValueSet GetRelativeSet(TransformValueSet oldSet)
        {
            return new TransformValueSet
            {
                Pos = Pos - oldSet.Pos,
                Euler = NormalizeRotationDiff(Euler - oldSet.Euler),
                Rotation = Rotation * Quaternion.Inverse(oldSet.Rotation),
                Scale = new Vector3(Scale.x / oldSet.Scale.x, Scale.y / oldSet.Scale.y, Scale.z / oldSet.Scale.z)
            };
        }

        private static Vector3 NormalizeRotationDiff(Vector3 euler)
        {
            for (int a = 0; a < 3; a++)
            {
                // Maps to [-180, 180), e.g. 270 becomes -90 and 180 becomes -180.
                float rot = Mathf.Repeat(euler[a], 360f);
                if (rot >= 180f)
                {
                    rot -= 360f;
                }

                euler[a] = rot;
            }

            return euler;
        }

        public override string ToString()
        {
            return "TransformValueSet " + Pos.ToString() + " Rot " + Euler.ToString() + " Scale " + Scale.ToString();
        }
    }


    /// <summary>
    /// data structure to describe the setup of a procedure editor window
    /// </summary>
    [Serializable]
    public class WindowSetup
    {
        public WindowSetupMode Mode;

        public bool UseTopLevel;

        /// <summary>
        /// Root of the top view structure
        /// </summary>
        public List<string> TopLevelRoot = new List<string>();

        /// <summary>
        /// Title (name) of the top level
        /// </summary>
        public string TopLevelTitle;

        /// <summary>
        /// Icon to use for activator button
        /// </summary>
        public Sprite TopLevelIcon;

        /// <summary>
        /// Get top level id
        /// </summary>
        public string TopLevelActivatorID;

        /// <summary>
        /// Inspector root
        /// </summary>
        public List<string> InspectorRoot = new List<string>();

        /// <summary>
        /// Inspector frame name should we ever need a sub structure in the inspector
        /// </summary>
        public string InspectorFrameID;

        /// <summary>
        /// Copy single copy members reference a multidimensional top level, to make a single bi dimensional window the main window, copy inspector values instead
        /// </summary>
        public JsonSelectionSetup SelectionSetup = new JsonSelectionSetup();

        /// <summary>
        /// Special State handling
        /// </summary>
        public DetailedStateTarget StateTarget = new DetailedStateTarget();

        public WindowSetup()
        {
        }

        public WindowSetup(WindowSetup setup)
        {
            Mode = setup.Mode;
            UseTopLevel = setup.UseTopLevel;
            // The lists are copied, so editing the copy leaves the source untouched; null stays
            // null.
            TopLevelRoot = setup.TopLevelRoot != null ? new List<string>(setup.TopLevelRoot) : null;
            TopLevelTitle = setup.TopLevelTitle;
            TopLevelIcon = setup.TopLevelIcon;
            TopLevelActivatorID = setup.TopLevelActivatorID;
            InspectorRoot = setup.InspectorRoot != null ? new List<string>(setup.InspectorRoot) : null;
            InspectorFrameID = setup.InspectorFrameID;
            SelectionSetup = new JsonSelectionSetup(setup.SelectionSetup);
            StateTarget = new DetailedStateTarget(setup.StateTarget);
        }

        public override string ToString()
        {
            // Lists print as their type name here, not their contents.
            return
                $"Mode {Mode} UseTop {UseTopLevel} Top Root {TopLevelRoot} TopTitle {TopLevelTitle} Activator {TopLevelActivatorID} InspRoot {InspectorRoot} InspFrame {InspectorFrameID}";
        }
    }
}
