/*
 * Loads a 3D model file and fits a box collider to it. The base class finds or downloads the file,
 * the shared importer reads it, and the model is parented under this viewer with its part names
 * cleaned. The bounds of its renderers then set the collider's center and size, and GetContentSize
 * reports that size once a load has succeeded.
 */
using System.Linq;
using System.Threading.Tasks;
using BelvoTo.InternalBackend;
using BelvoTo.ModelImportExport;
using BelvoTo.Utilities;
using Modules.SynergyXR_SynergyAppState.Scripts.ModelLayerState;
using UnityEngine;

namespace BelvoTo.ContentSystem.Viewers
{
    /// <summary>
    /// A viewer of a 3D model: loads the model file under it, keeps a box collider around the model
    /// to grab and highlight it by, and may be part of the space's environment.
    /// </summary>
    public class ModelViewer : ContentViewerBase
    {
        /// <summary>
        /// This is the smallest size the collider may have on each axis, so a flat or empty model
        /// still gets a box at least 5 cm across.
        /// </summary>
        [SerializeField] private Vector3 _minContentSize = new Vector3(0.05f, 0.05f, 0.05f);

        private BoxCollider _collider;

        public GameObject Model { get; private set; }
        public ModelLayerState ModelLayerState { get; } = new ModelLayerState();
        public Vector3 MinContentSize => _minContentSize;
        public bool IsEnvironmentViewer { get; set; }
        public bool IsEnvironmentLocked => _viewerRoot != null && _viewerRoot.IsEnvironmentLocked;

        public override BoxCollider ContentCollider => _collider;

        public override async Task<(bool, SynergyHttpError)> LoadContentAsync()
        {
            var path = await GetLocalFilePath();
            if (path == null || !System.IO.File.Exists(path))
            {
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.NotFound, $"Could not find {_fileName}"));
            }
            var (succeeded, model, exception) = await MonoSingleton<ModelImportExportSingleton>.Instance.Importer.LoadModelAsync(path, null);
            if (!succeeded)
            {
                return (false, new SynergyHttpError(System.Net.HttpStatusCode.UnsupportedMediaType, exception?.Message ?? $"Could not read {_fileName}"));
            }
            Model = model;
            // Passing false keeps the model's local placement relative to this viewer instead of
            // its imported world position.
            model.transform.SetParent(transform, false);
            ModelCleaner.CleanNameRecursively(model.transform);
            var bounds = GetLocalBounds();
            _collider = gameObject.GetComponent<BoxCollider>() ?? gameObject.AddComponent<BoxCollider>();
            _collider.center = bounds.center;
            // Vector3.Max works per axis, so a 2 × 0 × 1 plane becomes a 2 × 0.05 × 1 box.
            _collider.size = Vector3.Max(bounds.size, _minContentSize);
            return (true, null);
        }

        /// <summary>The box around the model's meshes, in the viewer's space.</summary>
        private Bounds GetLocalBounds()
        {
            var renderers = GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
            {
                return new Bounds(Vector3.zero, _minContentSize);
            }
            // Renderer bounds are world-space and axis-aligned. Starting from the first renderer's
            // box avoids also enclosing the origin, which an empty Bounds would do.
            var world = renderers[0].bounds;
            foreach (var renderer in renderers.Skip(1))
            {
                world.Encapsulate(renderer.bounds);
            }
            // The local box is built from three transformed points: the world box's center, min
            // and max. InverseTransformPoint applies the viewer's scale, so the result is in the
            // viewer's units.
            var local = new Bounds(transform.InverseTransformPoint(world.center), Vector3.zero);
            local.Encapsulate(transform.InverseTransformPoint(world.min));
            local.Encapsulate(transform.InverseTransformPoint(world.max));
            return local;
        }

        public override ContentViewerSetup GetSpecificContentViewerSetup() => _viewerRoot?.ContentViewerSetup as ModelViewerSetup;

        public override bool Is3DViewer() => true;

        /// <summary>
        /// Before a successful load there is no collider, so the minimum size is returned instead.
        /// </summary>
        public override Vector3 GetContentSize() => _collider != null ? _collider.size : _minContentSize;
    }
}
