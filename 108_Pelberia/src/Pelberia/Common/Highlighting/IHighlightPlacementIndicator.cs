/*
 * Contract for an object that marks where a highlight sits: configured through Setup, then shown,
 * hidden and positioned from an object's bounds and transform.
 */
using UnityEngine;

namespace Pelberia.Common.Highlighting
{
    public interface IHighlightPlacementIndicator
    {
        void Setup(Vector3 offset, bool useBoundsCenterAsHighlightIndicator, HighlightSettings highlightSettings);
        
        void Show();
        
        void Hide();

        void SetPosition(Bounds bounds, Transform objectTransform);

        GameObject GameObject { get; }

        bool IgnoreHighlighting { get; }

        bool ShowCircleIndicator { set; }
        
        bool ShowArrows { set; }
    }
}
