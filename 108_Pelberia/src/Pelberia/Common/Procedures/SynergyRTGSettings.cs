/*
 * Hands the serialized box, sphere and capsule collider gizmo look-and-feel assets to gizmos
 * through static methods, each using the component instance recorded in Awake.
 */
using RTG;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public class SynergyRTGSettings : MonoBehaviour
    {
        [SerializeField] private BoxColliderGizmo3DLookAndFeel _boxColliderLookAndFeel;
        [SerializeField] private SphereColliderGizmoLookAndFeel _sphereColliderLookAndFeel;
        [SerializeField] private CapsuleColliderGizmo3DLookAndFeel _capsuleColliderLookAndFeel;

        private static SynergyRTGSettings _instance;

        private void Awake()
        {
            // The static setters read this field, so one of these components must have woken
            // before any gizmo is styled; with several instances, the last to wake is used.
            _instance = this;
        }

        public static void SetLookAndFeel(BoxColliderGizmo3D gizmo3D)
        {
            gizmo3D.SharedLookAndFeel = _instance._boxColliderLookAndFeel;
        }

        public static void SetLookAndFeel(SphereColliderGizmo gizmo3D)
        {
            gizmo3D.SharedLookAndFeel = _instance._sphereColliderLookAndFeel;
        }

        public static void SetLookAndFeel(CapsuleColliderGizmo3D gizmo3D)
        {
            gizmo3D.SharedLookAndFeel = _instance._capsuleColliderLookAndFeel;
        }
    }
}
