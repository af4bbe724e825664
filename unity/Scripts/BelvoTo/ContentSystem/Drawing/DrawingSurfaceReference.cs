using UnityEngine;

namespace BelvoTo.ContentSystem.Drawing
{
    /// <summary>Marks where drawings on a viewer are kept: its strokes are the line renderers under it.</summary>
    public class DrawingSurfaceReference : MonoBehaviour
    {
        public int StrokeCount => GetComponentsInChildren<LineRenderer>().Length;
    }
}
