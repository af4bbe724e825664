/*
 * Draws a rotated box's twelve edges for debugging: eight corners are built from the half size,
 * then each pair of corners that differ along one axis is joined.
 */
using UnityEngine;

namespace TorvoLia.UnityUtil.Debugging
{
    public static class DebugBoxCast
    {
        /// <summary>Draws the edges of a box (centre, full size, rotation) in the scene view.</summary>
        public static void DrawBox(Vector3 center, Vector3 size, Quaternion rotation, Color color)
        {
            Vector3 half = size * 0.5f;
            var corners = new Vector3[8];
            for (int i = 0; i < 8; i++)
            {
                // Bits 0 to 2 of i pick the sign for each axis; i=5 (binary 101) gives (+x, -y,
                // +z).
                var local = new Vector3((i & 1) == 0 ? -half.x : half.x, (i & 2) == 0 ? -half.y : half.y, (i & 4) == 0 ? -half.z : half.z);
                corners[i] = center + rotation * local;
            }
            for (int i = 0; i < 8; i++)
            {
                for (int bit = 1; bit < 8; bit <<= 1)
                {
                    // Only the corner with the bit clear draws, so each of the 12 edges appears
                    // once.
                    if ((i & bit) == 0) Debug.DrawLine(corners[i], corners[i | bit], color);
                }
            }
        }
    }
}
