/*
 * Draws an animated line from an offset point on one transform to another transform. Setup stores
 * both ends and the offset, then turns the component on or off. While enabled, UpdatePoints runs
 * just before each render: it rebuilds five points along the line, stretches the texture to the
 * line's length and scrolls it. SetColor tints the line's existing gradient rather than replacing
 * it.
 */
using UnityEngine;

namespace Pelberia.Common.Highlighting
{
    public class HighlightLineRenderer : MonoBehaviour
    {
        [SerializeField]
        private LineRenderer _lineRenderer = default;
        [SerializeField]
        private float _textureScaleMultiplier = 10;
        [SerializeField]
        private float _textureOffsetMultiplier = default;

        private Transform _from;
        /// <summary>
        /// Null until Setup or UpdateToTransform assigns it; UpdatePoints draws nothing while it is
        /// null.
        /// </summary>
        private Transform _toTransform;
        private Vector3 _offset;

        private void OnEnable()
        {
            _lineRenderer.enabled = true;
            // Subscribing here and removing the handler in OnDisable keeps exactly one
            // subscription per enable.
            Application.onBeforeRender += UpdatePoints;
            // Draws at once so the line is not shown for a frame at stale positions; it returns
            // early if Setup has not run yet.
            UpdatePoints();
        }

        private void OnDisable()
        {
            Application.onBeforeRender -= UpdatePoints;
            _lineRenderer.enabled = false;
        }

        public void Setup(Transform from, Transform to, Vector3 offset, bool interacting = false)
        {
            _from = from;
            _toTransform = to;
            _offset = offset;
            // The fields are assigned before this line because setting enabled to true runs
            // OnEnable, which draws with them straight away.
            enabled = interacting;
        }

        public void UpdateToTransform(Transform to)
        {
            _toTransform = to;
        }

        /// <summary>
        /// The high order value makes this handler run after onBeforeRender handlers with lower
        /// values, so it reads the latest positions of both transforms.
        /// </summary>
        [BeforeRenderOrder(10000)]
        private void UpdatePoints()
        {
            if (_toTransform == null)
                return;

            // The offset is turned by _from's rotation and scale, so it stays attached to the same
            // spot on that object.
            Vector3 fromPosition = _from.position + _from.TransformVector(_offset);
            Vector3 directionVector = _toTransform.position - fromPosition;

            // Points sit at 0, 1/10, 1/2, 9/10 and all of the way; from (0,0,0) to (10,0,0) they
            // are x = 0, 1, 5, 9, 10.
            _lineRenderer.SetPositions(new Vector3[] {
            fromPosition,
            fromPosition + directionVector / 10,
            fromPosition + directionVector / 2,
            fromPosition + (directionVector / 10) * 9,
            _toTransform.position });

            // Tiling grows with length so the pattern keeps its size: a 10-unit line with
            // multiplier 10 repeats the texture 100 times.
            _lineRenderer.material.mainTextureScale = new Vector2(directionVector.magnitude * _textureScaleMultiplier, 1);
            // The offset keeps falling by deltaTime times the multiplier every frame, which
            // scrolls the texture along the line.
            _lineRenderer.material.mainTextureOffset = Vector2.right * (_lineRenderer.material.mainTextureOffset.x - (Time.deltaTime * _textureOffsetMultiplier));
        }

        public void SetColor(Color col)
        {
            Gradient oldGradient = _lineRenderer.colorGradient;
            Gradient newGradient = ScaleGradient(oldGradient, col);
            _lineRenderer.colorGradient = newGradient;
        }

        /// <summary>
        /// Color keys are scaled component by component and alpha keys by col.a: with col (0.5, 1,
        /// 1, 0.8), a key (1, 0.5, 0) becomes (0.5, 0.5, 0) and an alpha key of 1 becomes 0.8.
        /// Because SetColor feeds in the current gradient, calling it twice compounds the two
        /// tints.
        /// </summary>
        private Gradient ScaleGradient(Gradient oldGradient, Color col)
        {
            var colorKeys = oldGradient.colorKeys;
            var alphaKeys = oldGradient.alphaKeys;

            for (int i = 0; i < alphaKeys.Length; i++)
            {
                alphaKeys[i].alpha *= col.a;
            }

            for (int i = 0; i < colorKeys.Length; i++)
            {
                var value = (Vector4)colorKeys[i].color;
                colorKeys[i].color = Vector4.Scale(value, col);
            }

            var result = new Gradient();
            result.colorKeys = colorKeys;
            result.alphaKeys = alphaKeys;

            return result;
        }
    }
}
