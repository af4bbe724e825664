using UnityEngine;

namespace BelvoTo.Utilities.Extensions
{
    public static class GameObjectPlacementExtensions
    {
        /// <summary>
        /// Places the object the given distance in front of the main camera, lifted so that the bounds (the
        /// object's, centred on it) stay above the floor (y = 0).
        /// </summary>
        public static void SetValidObjectWorldspacePosition(this GameObject gameObject, float distance, Bounds bounds)
        {
            Camera camera = Camera.main;
            if (camera == null) return;
            Transform view = camera.transform;
            Vector3 position = view.position + view.forward * distance;
            if (position.y - bounds.extents.y < 0f)
            {
                position.y = bounds.extents.y;
            }
            gameObject.transform.position = position;
        }
    }
}
