using System.Collections.Generic;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// Moves a camera, keeping its rotation, so the vertices of a GameObject's meshes fit a view of
    /// the given pixel size with a margin; the camera's field of view and clip planes are read and
    /// never changed.
    /// </summary>
    public static class CameraFitter
    {
        /// <summary>
        /// Only the position is set, plus orthographicSize for orthographic cameras; a null camera
        /// or target returns without changing anything.
        /// </summary>
        public static void FrameObject(Camera camera, GameObject target, float pixelWidth, float pixelHeight, float marginPixels = 0.0f)
        {
            if (camera == null || target == null)
            {
                return;
            }

            // Get a list of all the vertex positions in the scene for specified GameObject.
            var worldVertices = GetWorldVertices(target, true);
            // A second pass includes meshes under zero-scaled transforms, so an object whose
            // meshes are all collapsed still gets a fit.
            if (worldVertices.Count == 0)
            {
                worldVertices = GetWorldVertices(target, false);
            }

            // If still nothing, just back the camera away from the target.
            if (worldVertices.Count == 0)
            {
                // Fallback for targets with no readable mesh: keep the heading and stand 5 units
                // back from the target's pivot.
                camera.transform.position = target.transform.position - camera.transform.forward * 5.0f;
                return;
            }

            // Get the world vertex average.
            var worldVertexAverage = Vector3.zero;
            foreach (var worldVertex in worldVertices)
            {
                worldVertexAverage += worldVertex;
            }
            // The vertex average is the anchor that all extents are measured from, not the bounds
            // center, so a dense cluster of vertices pulls it.
            worldVertexAverage /= worldVertices.Count;

            // Get the normalized vectors defining the camera's local coordinate system.
            var xVector = camera.transform.right;
            var yVector = camera.transform.up;
            var zVector = camera.transform.forward;

            // Sizes below one pixel are clamped to 1 so the ratios below never divide by zero.
            if (pixelHeight < 1.0f)
            {
                pixelHeight = 1.0f;
            }

            if (pixelWidth < 1.0f)
            {
                pixelWidth = 1.0f;
            }

            // Compute the aspect ratio (width over height).
            var aspectRatio = pixelWidth / pixelHeight;

            // Convert margin in pixels to percent.
            var verticalMarginPercent = Mathf.Max(0.001f, (pixelHeight - 2.0f * marginPixels) / pixelHeight);
            // The fraction of the view left after a margin on both sides, floored at 0.001 so a
            // margin wider than half the view cannot make it zero or negative. For example, 1000
            // pixels with a 50 pixel margin gives 0.9.
            var horizontalMarginPercent = Mathf.Max(0.001f, (pixelWidth - 2.0f * marginPixels) / pixelWidth);

            // Normalized view extents (1 for orthographic).
            var horizontalNormalizedValue = 1.0f;
            var verticalNormalizedValue = 1.0f;
            if (!camera.orthographic)
            {
                // Despite its name this holds the vertical half-extent per unit of depth,
                // tan(fov/2), shrunk by the vertical margin; the one below is the horizontal
                // counterpart, widened by the aspect and adjusted to the horizontal margin.
                horizontalNormalizedValue = Mathf.Tan(camera.fieldOfView * 0.5f * Mathf.Deg2Rad) * verticalMarginPercent;
                verticalNormalizedValue = horizontalNormalizedValue * aspectRatio * (horizontalMarginPercent / verticalMarginPercent);
            }

            // The visible rectangle on x (left and right) and y (top and bottom).
            var pixelsAbove = float.MinValue; // Positive number.
            // The four extents start at float.MinValue so the first vertex always replaces them;
            // with at least one vertex they never stay at that value.
            var pixelsBelow = float.MinValue; // Positive number.
            var pixelsToRight = float.MinValue; // Positive number.
            var pixelsToLeft = float.MinValue; // Positive number.

            // The visible rectangle on z (near).
            float distanceBeforeVisibleAnchor = float.MaxValue; // Negative number.

            // Loop through each vertex, getting the maximum and minimum extents from anchor where the camera is
            // to the point represented by that vertex.
            foreach (var worldVertex in worldVertices)
            {
                // Vector from anchor to object vertex.
                var anchorToWorldVertex = worldVertex - worldVertexAverage; // Pointing from the anchor to the world vertex.

                // Project the anchor to world vertex vector onto the camera axes (project on x to get the distance right vector and
                // project on the y to get the distance above vector).
                float distanceRight = Vector3.Dot(anchorToWorldVertex, xVector);
                float distanceAbove = Vector3.Dot(anchorToWorldVertex, yVector);
                // Depth along the view direction; positive means farther from the camera than the
                // anchor.
                float distanceBefore = Vector3.Dot(anchorToWorldVertex, zVector);

                if (camera.orthographic)
                {
                    // The normalized value for an orthographic camera is 1, so we apply it for the "normal" distance.
                    // That represents the "distance size" of the object in that axis.
                    //          |-------------------------------------------------------------------- x = distance from anchor
                    //          |                         Box 
                    //          |                         ___________----------
                    //          |    -----------        |                       |                           
                    //     A (anchor point)    |         |          V (vertex)   |
                    //          |    -----------        |                       |
                    //          |                        -----------------------
                    //          |

                    // Why did we put this if condition here? Because we need to find the points furthest to the left/right/up/down.
                    // In this case, distanceRight / distanceAbove will be positive for these items.
                    // Lets say that the points are to the right of A at different depths. The box is conceptually where we want to fit, the area
                    // of our screen.
                    // For the first if, we are checking to set pixelsToRight to the maximum value (furthest from the anchor), which will fit
                    // the box (we need the furthest from the anchor, so that we know that that distance will fit the box).
                    if (distanceRight > pixelsToRight)
                    {
                        pixelsToRight = distanceRight;
                    }
                    if (-distanceRight > pixelsToLeft)
                    {
                        pixelsToLeft = -distanceRight;
                    }
                    if (distanceAbove > pixelsAbove)
                    {
                        pixelsAbove = distanceAbove;
                    }
                    if (-distanceAbove > pixelsBelow)
                    {
                        pixelsBelow = -distanceAbove;
                    }
                }
                else
                {
                    // We need to check our "affected" distance because of the perspective where closer objects appear larger.
                    // We normalize that distance based off the size of the anchor. Remember, horizontalNormalizedValue and
                    // verticalNormalizedValue are constants not affected by our vertices.
                    // We then calculate the distance by projecting on the normalized value.
                    //
                    //                              |-------------------------------------------------------------------- x = distance from anchor
                    //                              |                         Box 
                    //                              |                         ___________----------
                    //                              |    -----------        |                       |                           
                    //                         A (anchor point) |           |          V (vertex)   |
                    //                              |    -----------        |                       |
                    //                              |                        -----------------------
                    //                              | 
                    //
                    var normalizedUp = distanceAbove - horizontalNormalizedValue * distanceBefore;
                    // Perspective extent: subtracting slope times depth shifts each vertex back to
                    // where it would need the same framing at the anchor's depth, so nearer
                    // vertices, which appear larger, count for more.
                    if (normalizedUp > pixelsAbove)
                    {
                        pixelsAbove = normalizedUp;
                    }
                    var normalizedDown = -distanceAbove - horizontalNormalizedValue * distanceBefore;
                    if (normalizedDown > pixelsBelow)
                    {
                        pixelsBelow = normalizedDown;
                    }

                    var normalizedRight = distanceRight - verticalNormalizedValue * distanceBefore;
                    if (normalizedRight > pixelsToRight)
                    {
                        pixelsToRight = normalizedRight;
                    }
                    var normalizedLeft = -distanceRight - verticalNormalizedValue * distanceBefore;
                    if (normalizedLeft > pixelsToLeft)
                    {
                        pixelsToLeft = normalizedLeft;
                    }
                }

                // Tracks the nearest vertex depth so the camera can be kept beyond the near clip
                // plane.
                if (distanceBefore < distanceBeforeVisibleAnchor)
                {
                    distanceBeforeVisibleAnchor = distanceBefore;
                }
            }

            // Turn the rectangle on z into a non-negative front and back position.
            float backVisibleFrontFromAnchor;

            if (camera.orthographic)
            {
                // Horizontal and verticle dimensions.
                var horizontalDimension = pixelsToRight + pixelsToLeft;
                // In the orthographic case the extents are plain widths, so the full size on each
                // axis is the sum of both sides.
                var verticalDimension = pixelsAbove + pixelsBelow;

                // Distance from center of camera will be at x/2 and -x/2, so the up and right distances are the
                // midpoint of the max and min extents on each.
                pixelsToRight = (pixelsToRight - pixelsToLeft) / 2.0f;
                // From here the two values hold the offset of the extents' midpoint from the
                // anchor, used to recenter the camera, not extents.
                pixelsAbove = (pixelsAbove - pixelsBelow) / 2.0f;

                // We need deal with orthographic size. It's the vertical size of the camera in world units so we divide by 2 to get half of it.
                var aboveSize = verticalDimension / 2.0f / verticalMarginPercent;
                // orthographicSize is a vertical half-height, so the horizontal half-width is
                // divided by the aspect to convert it; the larger requirement wins so both axes
                // fit.
                var rightSize = horizontalDimension / 2.0f / (aspectRatio * horizontalMarginPercent);
                camera.orthographicSize = Mathf.Max(
                    aboveSize,
                    rightSize);

                // It doesn't matter where we put the camera so long as it is behind the affected objects. Normal camera near clip to near clip.
                backVisibleFrontFromAnchor = (10.0f - distanceBeforeVisibleAnchor) + camera.nearClipPlane;
            }
            else
            {
                // Calculate where camera will need to sit so that it is just in front of furthest visible object.
                var neededFrontDistance1 = (pixelsAbove + pixelsBelow) / (2.0f * horizontalNormalizedValue);
                var neededFrontDistance2 = (pixelsToRight + pixelsToLeft) / (2.0f * verticalNormalizedValue);
                // Distance needed so the perspective extents fill the view: the summed extent
                // divided by twice the per-depth slope, taking the stricter axis.
                backVisibleFrontFromAnchor = Mathf.Max(neededFrontDistance1, neededFrontDistance2);
                // Also keep the nearest vertex at least 0.01 beyond the near clip plane, even if
                // the framing would allow a closer camera.
                backVisibleFrontFromAnchor = Mathf.Max(backVisibleFrontFromAnchor, (camera.nearClipPlane + 0.01f) - distanceBeforeVisibleAnchor);

                // Distance from center of camera will be at x/2, -x/2 and y/2, -y/2 to the rectangle outside
                // the horizontal and vertical maximum extents, so we need to extend out about this much to make the rectangle smaller
                // and not overflow, so use target distance plus normalized value values (the maximum extents of each axis). Also this is
                // the offset off of the anchor point to where the camera will need to be to place the horizontal and vertical centers of
                // the rectangle on the center of the anchor point as a whole.
                pixelsToRight = (pixelsToRight - pixelsToLeft) / 2.0f;
                pixelsAbove = (pixelsAbove - pixelsBelow) / 2.0f;
            }

            // Source the vectors needed to translate from the center of the rectangle to the corners of the screen.
            var displaceFromRectangleCenterToRectangleCorner = yVector * pixelsAbove + xVector * pixelsToRight;

            // Shift sideways to center the extents, then step back along the view direction.
            var resultPosition = worldVertexAverage + displaceFromRectangleCenterToRectangleCorner - (backVisibleFrontFromAnchor) * zVector;

            camera.transform.position = resultPosition;
        }

        // Start with a list of all the vertex positions in the scene for the provided GameObject.
        private static List<Vector3> GetWorldVertices(GameObject root, bool checkZeroAxisScale)
        {
            var result = new List<Vector3>();

            // Handle MeshFilter-based objects.
            var meshFilters = root.GetComponentsInChildren<MeshFilter>();
            foreach (var mf in meshFilters)
            {
                if (mf.sharedMesh == null)
                {
                    continue;
                }

                var localVertices = mf.sharedMesh.vertices;
                var t = mf.transform;

                // Skip meshes that have zero, one, or two non-zero axes.
                if (checkZeroAxisScale && IsScaledToZero(t))
                {
                    continue;
                }

                for (var i = 0; i < localVertices.Length; i++)
                {
                    var w = t.TransformPoint(localVertices[i]);
                    result.Add(w);
                }
            }

            // Handle SkinnedMeshRenderer-based objects.
            // Note: This code is for non-animated skinned meshes -- we are NOT accounting for local
            // transformations in child objects.
            var skinnedMeshRenderers = root.GetComponentsInChildren<SkinnedMeshRenderer>();
            foreach (var smr in skinnedMeshRenderers)
            {
                if (smr.sharedMesh == null)
                {
                    continue;
                }

                var temp = new Mesh();
                // Baking with the second argument false makes the baked vertices ignore the
                // renderer's scale, so TransformPoint below applies it once.
                smr.BakeMesh(temp, false);
                var localVertices = temp.vertices;
                var t = smr.transform;

                // Skip meshes that have zero, one, or two non-zero axes.
                if (checkZeroAxisScale && IsScaledToZero(t))
                {
                    // The baked mesh is a temporary asset and must be destroyed on every path,
                    // including the skip.
                    Object.DestroyImmediate(temp);
                    continue;
                }

                for (var i = 0; i < localVertices.Length; i++)
                {
                    var w = t.TransformPoint(localVertices[i]);
                    result.Add(w);
                }

                Object.DestroyImmediate(temp);
            }

            return result;
        }

        private static bool IsScaledToZero(Transform t)
        {
            var scale = t.lossyScale;

            // At least one axis is zero.
            return Mathf.Approximately(scale.x, 0.0f) || Mathf.Approximately(scale.y, 0.0f) || Mathf.Approximately(scale.z, 0.0f);
        }
    }
}
