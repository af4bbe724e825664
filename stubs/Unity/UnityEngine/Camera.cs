// Stand-in for UnityEngine.Camera: nothing is rendered; a camera keeps its settings and converts between
// screen, viewport and world space from its transform, field of view (or orthographic size) and clip planes.
using System;
using System.Linq;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        private Matrix4x4? m_Projection;

        public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));

        public float fieldOfView { get; set; } = 60f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float depth { get; set; }
        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public int pixelWidth => (int)(rect.width * (targetTexture != null ? targetTexture.width : Screen.width));
        public int pixelHeight => (int)(rect.height * (targetTexture != null ? targetTexture.height : Screen.height));
        private Rect PixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);
        public float aspect => pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f;

        public Matrix4x4 projectionMatrix
        {
            get
            {
                if (m_Projection.HasValue) return m_Projection.Value;
                var m = Matrix4x4.zero;
                float n = nearClipPlane, f = farClipPlane;
                if (orthographic)
                {
                    m.m00 = 1f / (orthographicSize * aspect); m.m11 = 1f / orthographicSize; m.m22 = -2f / (f - n); m.m23 = -(f + n) / (f - n); m.m33 = 1f;
                }
                else
                {
                    var t = 1f / Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
                    m.m00 = t / aspect; m.m11 = t; m.m22 = -(f + n) / (f - n); m.m23 = -2f * f * n / (f - n); m.m32 = -1f;
                }
                return m;
            }
            set => m_Projection = value;
        }
        public void ResetProjectionMatrix() => m_Projection = null;

        // Half the view's height at one unit of distance (perspective) or its half height (orthographic).
        private float HalfHeight(float z) => orthographic ? orthographicSize : Mathf.Tan(fieldOfView * Mathf.Deg2Rad / 2f) * z;

        /// <summary>
        /// These conversions read fieldOfView or orthographicSize directly and ignore a matrix
        /// assigned through projectionMatrix, while Unity's go through the camera's projection.
        /// </summary>
        public Vector3 ViewportToWorldPoint(Vector3 v)
        {
            var h = HalfHeight(v.z);
            var local = new Vector3((v.x * 2f - 1f) * h * aspect, (v.y * 2f - 1f) * h, v.z);
            return transform.position + transform.rotation * local;
        }
        public Vector3 WorldToViewportPoint(Vector3 p)
        {
            var local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
            var h = HalfHeight(local.z);
            return h == 0f ? new Vector3(0.5f, 0.5f, local.z) : new Vector3(local.x / (h * aspect) / 2f + 0.5f, local.y / h / 2f + 0.5f, local.z);
        }
        public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3((p.x - PixelRect.x) / pixelWidth, (p.y - PixelRect.y) / pixelHeight, p.z);
        public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * pixelWidth + PixelRect.x, p.y * pixelHeight + PixelRect.y, p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
        public Ray ViewportPointToRay(Vector3 v)
        {
            var near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
            var far = ViewportToWorldPoint(new Vector3(v.x, v.y, farClipPlane));
            return new Ray(near, far - near);
        }
        public Ray ScreenPointToRay(Vector3 p) => ViewportPointToRay(ScreenToViewportPoint(p));

        // Rendering draws nothing: the target is left cleared to the background colour.
        public void Render()
        {
            Rendering.RenderPipelineManager.BeginCamera(this);
            if (targetTexture != null) targetTexture.clearColor = backgroundColor;
        }
    }
}
