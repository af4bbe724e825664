// Stand-in for Runtime Transform Gizmos (RTG, namespace RTG), in the form of the app's copy of it: the app object, the
// focus camera and the gizmos engine (singletons), gizmos with their behaviours (object transform, universal, scale,
// collider and scene gizmos) and the enums and handle ids. Nothing is drawn and no pointer drags a gizmo: gizmos keep
// their targets, space, pivot, handles and enabled state as set. The focus camera moves its target camera for real
// (rotation, pan, zoom, focus on objects' bounds, projection switch, saved poses) and raises its events.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RTG
{
    /// <summary>Base of RTG's singletons: Get is the instance in the scene.</summary>
    public class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T s_Instance;

        public static T Get
        {
            get
            {
                if (s_Instance == null)
                    s_Instance = FindObjectOfType<T>(true);
                return s_Instance;
            }
        }
    }

    public delegate void RTGAppInitializedHandler();

    /// <summary>The root object of RTG's systems; raises Initialized once they are set up.</summary>
    public class RTGApp : MonoSingleton<RTGApp>
    {
        public event RTGAppInitializedHandler Initialized;

        private void Start() => Initialized?.Invoke();
    }

    /// <summary>Answer to a yes/no question asked of several listeners: any No wins.</summary>
    public class YesNoAnswer
    {
        public bool HasNo { get; private set; }

        public void No() => HasNo = true;
    }

    public delegate void CanProcessInputHandler(YesNoAnswer answer);

    /// <summary>The editor camera that orbits, pans, zooms and focuses on objects.</summary>
    public class RTFocusCamera : MonoSingleton<RTFocusCamera>
    {
        /// <summary>A saved position, rotation, projection and focus point of the camera.</summary>
        public class Pose
        {
            public Vector3 Position;
            public Quaternion Rotation;
            public bool IsOrthographic;
            public Vector3 FocusPoint;
        }

        [SerializeField] private Camera targetCamera;
        [SerializeField] private float focusDistance = 5f;
        private Vector3 m_FocusPoint;
        private Pose m_InitialPose;

        /// <summary>Raised with true when the camera is enabled and false when disabled.</summary>
        public static event Action<bool> OnVisibilityChanged;

        /// <summary>Raised when the camera switches between perspective and orthographic.</summary>
        public static event Action OnCameraModeChanged;

        /// <summary>Asked before the camera processes input (none comes in the stand-in); a listener answering No blocks it.</summary>
#pragma warning disable CS0067
        public event CanProcessInputHandler CanProcessInput;
#pragma warning restore CS0067

        public Camera TargetCamera
        {
            get => targetCamera != null ? targetCamera : Camera.main;
            set => targetCamera = value;
        }

        /// <summary>The object the camera is focused on.</summary>
        public GameObject FocusObject { get; set; }

        public Vector3 FocusPoint => m_FocusPoint;

        private void OnEnable() => OnVisibilityChanged?.Invoke(true);

        private void OnDisable() => OnVisibilityChanged?.Invoke(false);

        public Pose GetCurrentPose()
        {
            Camera camera = TargetCamera;
            return new Pose
            {
                Position = camera.transform.position,
                Rotation = camera.transform.rotation,
                IsOrthographic = camera.orthographic,
                FocusPoint = m_FocusPoint,
            };
        }

        public void RestorePose(Pose pose)
        {
            if (pose == null)
                return;
            Camera camera = TargetCamera;
            camera.transform.position = pose.Position;
            camera.transform.rotation = pose.Rotation;
            m_FocusPoint = pose.FocusPoint;
            SetOrthographic(pose.IsOrthographic);
        }

        public void StoreInitialPos() => m_InitialPose = GetCurrentPose();

        public void ResetToInitialPos() => RestorePose(m_InitialPose);

        /// <summary>Back to the initial pose and no focus object.</summary>
        public void Reset()
        {
            FocusObject = null;
            ResetToInitialPos();
        }

        public void PerformProjectionSwitch() => SetOrthographic(!TargetCamera.orthographic);

        public void PerformUnadjustedProjectionSwitch(bool orthographic) => SetOrthographic(orthographic);

        private void SetOrthographic(bool orthographic)
        {
            Camera camera = TargetCamera;
            if (camera.orthographic == orthographic)
                return;
            camera.orthographic = orthographic;
            OnCameraModeChanged?.Invoke();
        }

        /// <summary>Turns the camera to the rotation, keeping its distance to the focus point.</summary>
        public void PerformRotationSwitch(Quaternion rotation)
        {
            Transform camera = TargetCamera.transform;
            float distance = Vector3.Distance(camera.position, m_FocusPoint);
            camera.rotation = rotation;
            camera.position = m_FocusPoint - camera.forward * distance;
        }

        public void PanWorldSpace(Vector3 offset)
        {
            TargetCamera.transform.position += offset;
            m_FocusPoint += offset;
        }

        /// <summary>Moves towards (positive) or away from the focus point by a fraction of the distance to it.</summary>
        public void PerformSmoothZoom(float amount)
        {
            Transform camera = TargetCamera.transform;
            float distance = Vector3.Distance(camera.position, m_FocusPoint);
            camera.position += camera.forward * (distance * amount);
        }

        /// <summary>Frames the objects' bounds; with none, nothing changes.</summary>
        public void Focus(List<GameObject> objects)
        {
            if (objects == null || objects.Count == 0)
                return;
            Bounds? bounds = null;
            foreach (GameObject go in objects.Where(o => o != null))
            {
                foreach (Renderer renderer in go.GetComponentsInChildren<Renderer>())
                {
                    if (bounds == null)
                        bounds = renderer.bounds;
                    else
                    {
                        Bounds b = bounds.Value;
                        b.Encapsulate(renderer.bounds);
                        bounds = b;
                    }
                }
            }
            Vector3 center = bounds?.center ?? objects[0].transform.position;
            float radius = bounds?.extents.magnitude ?? 0f;
            FocusOn(center, Mathf.Max(focusDistance, radius * 2f));
        }

        public void Focus(GameObject target, bool keepDistance)
        {
            if (target == null)
                return;
            FocusObject = target;
            Transform camera = TargetCamera.transform;
            FocusOn(target.transform.position, keepDistance ? Vector3.Distance(camera.position, m_FocusPoint) : focusDistance);
        }

        private void FocusOn(Vector3 point, float distance)
        {
            Transform camera = TargetCamera.transform;
            m_FocusPoint = point;
            camera.position = point - camera.forward * distance;
        }
    }

    public enum GizmoSpace
    {
        Global = 0,
        Local,
    }

    public enum GizmoObjectTransformPivot
    {
        ObjectGroupCenter = 0,
        ObjectMeshPivot,
        ObjectCenterPivot,
    }

    /// <summary>A coordinate axis, as gizmo handles drag along one.</summary>
    public enum Axis
    {
        X = 0,
        Y,
        Z,
    }

    public enum GizmoDragChannel
    {
        Offset = 0,
        Rotation,
        Scale,
    }

    /// <summary>The ids of the transform gizmos' handles.</summary>
    public static class GizmoHandleId
    {
        public const int PXSlider = 0;
        public const int NXSlider = 1;
        public const int PYSlider = 2;
        public const int NYSlider = 3;
        public const int PZSlider = 4;
        public const int NZSlider = 5;
        public const int PXCap = 6;
        public const int NXCap = 7;
        public const int PYCap = 8;
        public const int NYCap = 9;
        public const int PZCap = 10;
        public const int NZCap = 11;
        public const int XYDblSlider = 12;
        public const int YZDblSlider = 13;
        public const int ZXDblSlider = 14;
        public const int XRotationSlider = 15;
        public const int YRotationSlider = 16;
        public const int ZRotationSlider = 17;
        public const int CamZRotation = 18;
        public const int CamXYRotation = 19;
        public const int MidScaleCap = 20;
    }

    public delegate void GizmoPreDragBeginHandler(Gizmo gizmo, int handleId);
    public delegate void GizmoPreDragEndHandler(Gizmo gizmo, int handleId);
    public delegate void GizmoPostDragUpdateHandler(Gizmo gizmo, int handleId);

    /// <summary>What the current drag of a gizmo changes.</summary>
    public class GizmoDragInfo
    {
        public GizmoDragChannel DragChannel { get; internal set; }
    }

    public class GizmoHandle
    {
        internal GizmoHandle(int id)
        {
            Id = id;
        }

        public int Id { get; }

        public bool IsVisible { get; private set; } = true;

        public void SetVisible(bool isVisible) => IsVisible = isVisible;
    }

    public interface IGizmoBehaviour
    {
        Gizmo Gizmo { get; }
        void Init_SystemCall(Gizmo gizmo);
    }

    public abstract class GizmoBehaviour : IGizmoBehaviour
    {
        public Gizmo Gizmo { get; private set; }

        public bool IsEnabled { get; private set; } = true;

        public void Init_SystemCall(Gizmo gizmo) => Gizmo = gizmo;

        public void SetEnabled(bool enabled) => IsEnabled = enabled;
    }

    /// <summary>A gizmo: its behaviours, handles, enabled state and drag events.</summary>
    public class Gizmo
    {
        private readonly List<IGizmoBehaviour> m_Behaviours = new List<IGizmoBehaviour>();
        private readonly Dictionary<int, GizmoHandle> m_Handles = new Dictionary<int, GizmoHandle>();

        // Raised by a drag of the gizmo's handles, which no pointer does in the stand-in.
#pragma warning disable CS0067
        public event GizmoPreDragBeginHandler PreDragBegin;
        public event GizmoPreDragEndHandler PreDragEnd;
        public event GizmoPostDragUpdateHandler PostDragUpdate;
#pragma warning restore CS0067

        public GizmoDragInfo DragInfo { get; } = new GizmoDragInfo();

        /// <summary>No pointer drags a gizmo in the stand-in.</summary>
        public bool IsDragged => false;

        public bool IsEnabled { get; private set; } = true;

        public UniversalGizmo UniversalGizmo => GetFirstBehaviourOfType<UniversalGizmo>();

        public ScaleGizmo ScaleGizmo => GetFirstBehaviourOfType<ScaleGizmo>();

        public T AddBehaviour<T>() where T : class, IGizmoBehaviour, new()
        {
            var behaviour = new T();
            behaviour.Init_SystemCall(this);
            m_Behaviours.Add(behaviour);
            return behaviour;
        }

        public T GetFirstBehaviourOfType<T>() where T : class, IGizmoBehaviour => m_Behaviours.OfType<T>().FirstOrDefault();

        public void SetEnabled(bool enabled) => IsEnabled = enabled;

        /// <summary>The handle with that id, created on first use.</summary>
        public GizmoHandle GetHandleById_SystemCall(int handleId)
        {
            if (!m_Handles.TryGetValue(handleId, out GizmoHandle handle))
                m_Handles[handleId] = handle = new GizmoHandle(handleId);
            return handle;
        }
    }

    /// <summary>Moves, rotates or scales a target object: its target, space and pivot.</summary>
    public class ObjectTransformGizmo : GizmoBehaviour
    {
        public GameObject TargetObject { get; private set; }
        public GizmoSpace TransformSpace { get; private set; }
        public bool IsTransformSpacePermanent { get; private set; }
        public GizmoObjectTransformPivot TransformPivot { get; private set; }

        public void SetTargetObject(GameObject targetObject) => TargetObject = targetObject;

        public void SetTransformSpace(GizmoSpace transformSpace)
        {
            if (!IsTransformSpacePermanent)
                TransformSpace = transformSpace;
        }

        public void MakeTransformSpacePermanent() => IsTransformSpacePermanent = true;

        public void SetTransformPivot(GizmoObjectTransformPivot transformPivot) => TransformPivot = transformPivot;

        public new void SetEnabled(bool enabled)
        {
            base.SetEnabled(enabled);
            Gizmo.SetEnabled(enabled);
        }
    }

    public class UniversalGizmo : GizmoBehaviour
    {
        public bool IsMvVertexSnapEnabled { get; private set; } = true;
        public bool IsRtMidCapHoverable { get; private set; } = true;

        public void SetMvVertexSnapEnabled(bool enabled) => IsMvVertexSnapEnabled = enabled;

        public void SetRtMidCapHoverable(bool hoverable) => IsRtMidCapHoverable = hoverable;
    }

    public class ScaleGizmo : GizmoBehaviour
    {
    }

    /// <summary>The gizmo in a screen corner that shows and switches the camera's axes.</summary>
    public class SceneGizmo : GizmoBehaviour
    {
        public Camera SceneCamera { get; internal set; }
    }

    public class BoxColliderGizmo3DLookAndFeel : ScriptableObject
    {
    }

    public class SphereColliderGizmoLookAndFeel : ScriptableObject
    {
    }

    public class CapsuleColliderGizmo3DLookAndFeel : ScriptableObject
    {
    }

    public class BoxColliderGizmo3D : GizmoBehaviour
    {
        public BoxCollider TargetCollider { get; private set; }
        public BoxColliderGizmo3DLookAndFeel SharedLookAndFeel { get; set; }

        public void SetTargetCollider(BoxCollider boxCollider) => TargetCollider = boxCollider;
    }

    public class SphereColliderGizmo : GizmoBehaviour
    {
        public SphereCollider TargetCollider { get; private set; }
        public SphereColliderGizmoLookAndFeel SharedLookAndFeel { get; set; }

        public void SetTargetCollider(SphereCollider sphereCollider) => TargetCollider = sphereCollider;
    }

    public class CapsuleColliderGizmo3D : GizmoBehaviour
    {
        public CapsuleCollider TargetCollider { get; private set; }
        public CapsuleColliderGizmo3DLookAndFeel SharedLookAndFeel { get; set; }

        public void SetTargetCollider(CapsuleCollider capsuleCollider) => TargetCollider = capsuleCollider;
    }

    /// <summary>Creates and keeps the gizmos.</summary>
    public class RTGizmosEngine : MonoSingleton<RTGizmosEngine>
    {
        private readonly List<Gizmo> m_Gizmos = new List<Gizmo>();

        /// <summary>No pointer hovers a gizmo in the stand-in.</summary>
        public Gizmo HoveredGizmo => null;

        public Gizmo CreateGizmo()
        {
            var gizmo = new Gizmo();
            m_Gizmos.Add(gizmo);
            return gizmo;
        }

        public bool RemoveGizmo(Gizmo gizmo) => m_Gizmos.Remove(gizmo);

        private ObjectTransformGizmo CreateObjectTransformGizmo<T>() where T : GizmoBehaviour, new()
        {
            Gizmo gizmo = CreateGizmo();
            gizmo.AddBehaviour<T>();
            return gizmo.AddBehaviour<ObjectTransformGizmo>();
        }

        public ObjectTransformGizmo CreateObjectMoveGizmo() => CreateObjectTransformGizmo<MoveGizmo>();

        public ObjectTransformGizmo CreateObjectScaleGizmo() => CreateObjectTransformGizmo<ScaleGizmo>();

        public ObjectTransformGizmo CreateObjectUniversalGizmo() => CreateObjectTransformGizmo<UniversalGizmo>();

        public SceneGizmo CreateSceneGizmo(Camera sceneCamera)
        {
            SceneGizmo sceneGizmo = CreateGizmo().AddBehaviour<SceneGizmo>();
            sceneGizmo.SceneCamera = sceneCamera;
            return sceneGizmo;
        }
    }

    public class MoveGizmo : GizmoBehaviour
    {
    }
}

namespace RuntimeTransformGizmos
{
    // An older namespace of the gizmos; the scripts import it but use none of its types.
    internal static class NamespacePlaceholder
    {
    }
}
