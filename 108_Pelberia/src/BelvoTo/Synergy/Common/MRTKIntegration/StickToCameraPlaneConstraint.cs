/*
 * Keeps a moved object at a fixed distance in front of the main camera by projecting each new
 * position onto a plane whose normal is the camera forward passed through WithY(0) and normalized.
 * Initialize must be called with the starting position to record that signed distance. The plane
 * is rebuilt from the current camera on every call, so it turns with the camera. Example: a camera
 * at the origin facing +z and a start at z = 2 give a distance of 2, and a drag to (1, 1, 3) is
 * pulled back to (1, 1, 2).
 */
using Microsoft.MixedReality.Toolkit.UI;
using Microsoft.MixedReality.Toolkit.Utilities;
using UnityEngine;
using BelvoTo.Utilities;

namespace BelvoTo.Synergy.Common.MRTKIntegration
{
    public class StickToCameraPlaneConstraint : TransformConstraint
    {
        float _initialDistanceToCameraPlane;

        public override TransformFlags ConstraintType => TransformFlags.Move;

        public void Initialize(Vector3 position)
        {
            _initialDistanceToCameraPlane = GetCameraPlane().GetDistanceToPoint(position);
        }

        public override void ApplyConstraint(ref MixedRealityTransform mixedRealityTransform)
        {
            mixedRealityTransform.Position = GetCameraPlane(_initialDistanceToCameraPlane).ClosestPointOnPlane(mixedRealityTransform.Position);
        }

        Plane GetCameraPlane(float distance = 0)
        {
            Vector3 normal = Camera.main.transform.forward.WithY(0).normalized;
            return new Plane(normal, Camera.main.transform.position + normal * distance);
        }
    }
}
