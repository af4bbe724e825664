using System.Threading.Tasks;
using UnityEngine;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// The procedure editor's photo booth: a stage apart from the space where one model is shown
    /// on its own, with its own camera, while it is imported or its configuration is edited, and
    /// where thumbnails of models are taken.
    /// </summary>
    public class ModelPhotoBoothController : MonoBehaviour
    {
        /// <summary>Where the main camera was when the booth opened, so content made in the booth is placed in front of the user.</summary>
        public struct CameraPose
        {
            public Vector3 CameraPosition;
            public Quaternion CameraRotation;
        }

        [SerializeField] private Camera _boothCamera;
        [SerializeField] private Transform _contentParent;
        [SerializeField] private Transform _contentLocation;
        [SerializeField] private Vector2Int _snapshotSize = new Vector2Int(512, 512);

        private GameObject _modelObject;
        private Vector3 _cameraStartPosition;
        private Quaternion _cameraStartRotation;

        public CameraPose CachedPose { get; private set; }

        /// <summary>What the booth shows is placed under here.</summary>
        public Transform ContentParent => _contentParent != null ? _contentParent : transform;

        /// <summary>The spot the model stands on (shown alone while a model is still being processed).</summary>
        public Transform ContentLocation => _contentLocation != null ? _contentLocation : ContentParent;

        private void Awake()
        {
            if (_boothCamera != null)
            {
                _cameraStartPosition = _boothCamera.transform.localPosition;
                _cameraStartRotation = _boothCamera.transform.localRotation;
            }
        }

        public void Show()
        {
            CacheCurrentCamera();
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void CacheCurrentCamera()
        {
            var camera = Camera.main;
            if (camera != null && camera != _boothCamera)
                CachedPose = new CameraPose { CameraPosition = camera.transform.position, CameraRotation = camera.transform.rotation };
        }

        public GameObject GetModelObject() => _modelObject;

        /// <summary>
        /// The model the booth shows (none for null): placed under the booth, at the content
        /// location unless keepPosition, the view reset to it unless keepView.
        /// </summary>
        public void SetModelObject(GameObject model, bool keepPosition = false, bool keepView = false)
        {
            _modelObject = model;
            if (model == null)
                return;
            if (model.transform != ContentLocation && !model.transform.IsChildOf(ContentParent))
                model.transform.SetParent(ContentParent, keepPosition);
            if (!keepPosition && model.transform != ContentLocation)
            {
                model.transform.position = ContentLocation.position;
                model.transform.rotation = ContentLocation.rotation;
            }
            if (!keepView)
                ResetView();
        }

        /// <summary>The booth's camera back to where it looks at the whole model.</summary>
        public void ResetView()
        {
            if (_boothCamera == null)
                return;
            _boothCamera.transform.localPosition = _cameraStartPosition;
            _boothCamera.transform.localRotation = _cameraStartRotation;
            var bounds = ModelBounds(_modelObject);
            if (bounds.HasValue)
            {
                float distance = Mathf.Max(0.5f, bounds.Value.extents.magnitude * 2.5f);
                _boothCamera.transform.position = bounds.Value.center - _boothCamera.transform.forward * distance;
            }
        }

        /// <summary>A picture of the object alone in the booth, taken with the booth's camera (the object is put back where it was).</summary>
        public async Task<Texture2D> SnapshotGameObject(GameObject target)
        {
            var previous = _modelObject;
            var parent = target.transform.parent;
            SetModelObject(target);
            await Task.Yield();
            var renderTexture = RenderTexture.GetTemporary(_snapshotSize.x, _snapshotSize.y, 24);
            var camera = _boothCamera != null ? _boothCamera : Camera.main;
            var texture = new Texture2D(_snapshotSize.x, _snapshotSize.y, TextureFormat.RGBA32, false);
            var active = RenderTexture.active;
            if (camera != null)
            {
                var cameraTarget = camera.targetTexture;
                camera.targetTexture = renderTexture;
                camera.Render();
                camera.targetTexture = cameraTarget;
            }
            RenderTexture.active = renderTexture;
            texture.ReadPixels(new Rect(0, 0, _snapshotSize.x, _snapshotSize.y), 0, 0);
            texture.Apply();
            RenderTexture.active = active;
            RenderTexture.ReleaseTemporary(renderTexture);
            target.transform.SetParent(parent, false);
            SetModelObject(previous, true, true);
            return texture;
        }

        private static Bounds? ModelBounds(GameObject model)
        {
            if (model == null)
                return null;
            var renderers = model.GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
                return null;
            var bounds = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
                bounds.Encapsulate(renderers[i].bounds);
            return bounds;
        }
    }
}
