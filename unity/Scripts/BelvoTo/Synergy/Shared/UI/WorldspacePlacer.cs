using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;
using UnityEngine;

namespace BelvoTo.Synergy.Shared.UI
{
    /// <summary>
    /// Where new things go in the user's space: in front of the user at a comfortable height,
    /// turned to face them, and clear of what is already there.
    /// </summary>
    public static class WorldspacePlacer
    {
        /// <summary>Height of content put in front of the user, above the floor.</summary>
        private const float ContentHeight = 1.2f;

        /// <summary>A point distance in front of the user along their level gaze, at content height.</summary>
        public static Vector3 CalculateIdealPosition(Vector3 forward, Vector3 userPosition, float distance)
        {
            var level = LevelForward(forward);
            var feet = BelvoTo.XRCore.BaseXRDeviceManager.SafeInstance != null
                ? BelvoTo.XRCore.BaseXRDeviceManager.Instance.EstimateFeetPosition().y
                : userPosition.y - 1.7f;
            var position = userPosition + level * distance;
            position.y = feet + ContentHeight;
            return position;
        }

        /// <summary>Upright and facing back along the user's level gaze (towards the user).</summary>
        public static Quaternion CalculateIdealRotation(Vector3 forward)
        {
            return Quaternion.LookRotation(LevelForward(forward), Vector3.up);
        }

        /// <summary>
        /// Puts a window in front of the camera at distance, moved closer when something lies
        /// between (the mask's layers), facing the user; the vertical pivot raises or lowers it.
        /// </summary>
        public static void SetValidUIWorldspacePosition(GameObject window, LayerMask raycastMask, bool keepHeight, float distance, float verticalPivot)
        {
            var camera = Camera.main;
            if (window == null || camera == null)
                return;
            var head = camera.transform;
            var level = LevelForward(head.forward);
            if (Physics.Raycast(head.position, level, out var hit, distance, raycastMask))
                distance = Mathf.Max(0.3f, hit.distance - 0.1f);
            var position = head.position + level * distance;
            if (keepHeight)
                position.y = window.transform.position.y;
            position.y -= verticalPivot;
            window.transform.SetPositionAndRotation(position, Quaternion.LookRotation(level, Vector3.up));
        }

        /// <summary>A viewer spawned in front of the user is shown with its handles, ready to be moved.</summary>
        public static void HandlePlacementOnSpawnSuccess(string viewerId)
        {
            var viewer = ContentSpaceManager.SafeInstance?.GetViewer(viewerId);
            if (viewer != null)
                viewer.BoundsVisibilityUpdated(true);
        }

        /// <summary>
        /// The two ends of a new measurement are set apart: the first to the user's left, the
        /// second to the right (or below and above, for a vertical one).
        /// </summary>
        public static void HandleMeasurementPlacementOnSpawnSuccess(string viewerId, bool isHorizontal, bool isFirst)
        {
            var viewer = ContentSpaceManager.SafeInstance?.GetViewer(viewerId);
            if (viewer == null)
                return;
            var offset = (isHorizontal ? viewer.transform.right : viewer.transform.up) * 0.25f;
            viewer.transform.position += isFirst ? -offset : offset;
            HandlePlacementOnSpawnSuccess(viewerId);
        }

        private static Vector3 LevelForward(Vector3 forward)
        {
            var level = new Vector3(forward.x, 0f, forward.z);
            return level.sqrMagnitude < 1e-6f ? Vector3.forward : level.normalized;
        }
    }
}
