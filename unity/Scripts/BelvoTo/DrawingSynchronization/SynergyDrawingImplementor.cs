using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Drawing;
using UnityEngine;

namespace BelvoTo.DrawingSynchronization
{
    /// <summary>
    /// Draws a pen tip's strokes: while the tip is there (the pen is held), each move of the tip
    /// adds a point to its stroke, in the tip's colour. A stroke goes onto the drawing surface the
    /// tip is in; with Allow3D it may also go into the air, kept on the space's own surface. Only
    /// onto drawing surfaces with Allow3D off.
    /// </summary>
    public class SynergyDrawingImplementor : MonoBehaviour
    {
        public bool Allow3D = true;

        [SerializeField, Tooltip("How far (in metres) the tip moves before the stroke takes another point.")]
        private float _minPointDistance = 0.005f;

        private LineRenderer _stroke;

        private void Update()
        {
            var point = transform.position;
            if (_stroke == null)
            {
                var surface = FindSurface(point);
                if (surface == null)
                {
                    return;
                }
                _stroke = new GameObject("Stroke").AddComponent<LineRenderer>();
                _stroke.transform.SetParent(surface, false);
                var color = GetComponent<DrawingSynchronizer>() is { } synchronizer ? synchronizer.Color : Color.black;
                _stroke.colorGradient = new Gradient { colorKeys = new[] { new GradientColorKey(color, 0f), new GradientColorKey(color, 1f) } };
                _stroke.positionCount = 1;
                _stroke.SetPosition(0, point);
            }
            else if (Vector3.Distance(_stroke.GetPosition(_stroke.positionCount - 1), point) >= _minPointDistance)
            {
                _stroke.positionCount++;
                _stroke.SetPosition(_stroke.positionCount - 1, point);
            }
        }

        /// <summary>The pen is let go: its stroke ends, and a dot that never became a line goes.</summary>
        private void OnDestroy()
        {
            if (_stroke != null && _stroke.positionCount < 2)
            {
                Destroy(_stroke.gameObject);
            }
        }

        private Transform FindSurface(Vector3 point)
        {
            foreach (var surface in FindObjectsOfType<DrawingSurfaceReference>())
            {
                var area = surface.GetComponentInParent<Collider>();
                if (area != null && area.bounds.Contains(point))
                {
                    return surface.transform;
                }
            }
            var space = ContentSpaceManager.SafeInstance?.ActiveContentSpace?.transform;
            if (!Allow3D || space == null)
            {
                return null;
            }
            var drawings = space.Find("Drawings");
            if (drawings == null)
            {
                drawings = new GameObject("Drawings").AddComponent<DrawingSurfaceReference>().transform;
                drawings.SetParent(space, false);
            }
            return drawings;
        }
    }
}
