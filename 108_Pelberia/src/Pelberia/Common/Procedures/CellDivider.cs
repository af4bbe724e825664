/*
 * Lays a regular grid of points over an axis-aligned box. It steps outward from the box center by
 * edgeLength on each axis until the steps reach or pass the box faces, then returns every point
 * together with the point count on each axis.
 */
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    public static class CellDivider
    {
        /// <summary>
        /// Points are stored with z changing fastest, then y, then x, so point (xi, yi, zi) sits at
        /// index xi*yCount*zCount + yi*zCount + zi. The outward walks only end when edgeLength is
        /// positive, and an axis of zero size gets a single point.
        /// </summary>
        public static void Divide(Bounds bounds, float edgeLength, out Vector3[] positions, out int xDivisionCount, out int yDivisionCount, out int zDivisionCount)
        {
            GetMinMax(bounds, out var min, out var max);
            var c = (min + max) / 2f;

            // Each axis counts the center plus every step taken both ways. For example, center 0,
            // min -1, max 1 and edgeLength 0.5 take two steps each way, giving five points at -1,
            // -0.5, 0, 0.5 and 1.
            xDivisionCount = 1;
            var left = c.x;
            while (left > min.x)
            {
                left -= edgeLength;
                xDivisionCount++;
            }
            var right = c.x;
            while(right < max.x)
            {
                right += edgeLength;
                xDivisionCount++;
            }

            yDivisionCount = 1;
            var bottom = c.y;
            while (bottom  > min.y)
            {
                bottom -= edgeLength;
                yDivisionCount++;
            }
            var top = c.y;
            while(top < max.y)
            {
                top += edgeLength;
                yDivisionCount++;
            }

            zDivisionCount = 1;
            var back = c.z;
            while (back> min.z)
            {
                back -= edgeLength;
                zDivisionCount++;
            }
            var front = c.z;
            while(front < max.z)
            {
                front += edgeLength;
                zDivisionCount++;
            }

            positions = new Vector3[xDivisionCount * yDivisionCount * zDivisionCount];

            var index = 0;
            // Stepping by index keeps the count equal to the while loops above so the array is
            // filled exactly.
            for (int xi = 0; xi < xDivisionCount; xi++)
            {
                var x = left + xi * edgeLength;
                for (int yi = 0; yi < yDivisionCount; yi++)
                {
                    var y = bottom + yi * edgeLength;
                    for (int zi = 0; zi < zDivisionCount; zi++)
                    {
                        var z = back + zi * edgeLength;
                       positions[index] = new Vector3(x, y, z);
                       index++;
                    }
                }
            }
        }

        /// <summary>
        /// Orders the z values so min.z is not above max.z; x and y are kept as Bounds returns
        /// them.
        /// </summary>
        private static void GetMinMax(Bounds bounds, out Vector3 min, out Vector3 max)
        {
            var minf = bounds.min;
            var maxf = bounds.max;
            var minZ = Mathf.Min(minf.z, maxf.z);
            var maxZ = Mathf.Max(minf.z, maxf.z);
            minf.z = minZ;
            maxf.z = maxZ;
            min = minf;
            max = maxf;
        }
    }
}
