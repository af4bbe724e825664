using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>The part of a viewer that shows the content itself (a model, an image, a video, a procedure...).</summary>
    public interface IViewer
    {
        /// <summary>The collider the content is grabbed and highlighted by.</summary>
        BoxCollider ContentCollider { get; }
        /// <summary>The size of the box around the content.</summary>
        Vector3 GetBoundsSize();
        bool Is3DViewer();
        /// <summary>The layer the viewer's object is on.</summary>
        int Layer { get; }
    }
}
