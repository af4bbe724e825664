/*
 * Builds one viewer for a setup in two layers: a viewer root under the given parent, then a viewer
 * object under that root. The content kind comes from the setup and picks the viewer prefab from
 * the inspector list, or else a built-in viewer type. The root's Setup call then joins the setup
 * and the viewer component. Problems are logged, not thrown, and the root is still returned for
 * the caller to load.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelvoTo.ContentSystem.UI;
using BelvoTo.ContentSystem.Viewers;
using UnityEngine;

namespace BelvoTo.ContentSystem
{
    /// <summary>
    /// Makes viewers: a viewer root (from its prefab, with the viewer's menu) and under it the viewer
    /// of the content's kind (from the kind's prefab, or the plain viewer of that kind).
    /// </summary>
    public class ContentViewerSpawner : MonoBehaviour
    {
        /// <summary>
        /// Pairs a content kind with the prefab for its viewer; the first entry in the list with a
        /// matching kind is the one used.
        /// </summary>
        [Serializable]
        public class ViewerPrefab
        {
            public ContentType ContentType;
            public GameObject Prefab;
        }

        [SerializeField] private GameObject _viewerRootPrefab;
        [SerializeField] private List<ViewerPrefab> _viewerPrefabs = new List<ViewerPrefab>();

        /// <summary>The panel of a model's layers, added to model viewers by the platform's setup.</summary>
        public GameObject ModelLayerUiPrefab;

        /// <summary>A viewer for the setup under the parent, set up but not loaded yet.</summary>
        public ViewerRoot Spawn(ContentViewerSetup setup, Transform parent)
        {
            var contentType = setup.GetContentType();
            GameObject rootObject;
            if (_viewerRootPrefab != null)
            {
                rootObject = Instantiate(_viewerRootPrefab, parent, false);
            }
            else
            {
                // With no root prefab, a bare root is built by hand: a CommonViewerRoot plus a
                // "UI" child carrying the edit menu.
                rootObject = new GameObject();
                rootObject.transform.SetParent(parent, false);
                rootObject.AddComponent<CommonViewerRoot>();
                var ui = new GameObject("UI");
                ui.transform.SetParent(rootObject.transform, false);
                ui.AddComponent<ContentEditMenu>();
            }
            // When the setup has no title, the name falls back to the kind, e.g. "ViewerRoot
            // Image".
            rootObject.name = "ViewerRoot " + (setup.Title ?? contentType.ToString());
            rootObject.SetActive(true);
            var root = rootObject.GetComponent<ViewerRoot>() ?? rootObject.AddComponent<CommonViewerRoot>();

            // Aliases are equal enum values, so a Model entry also serves setups whose kind reads
            // as Model3D or Gltf.
            var prefab = _viewerPrefabs.FirstOrDefault(p => p.ContentType == contentType)?.Prefab;
            GameObject viewerObject;
            if (prefab != null)
            {
                viewerObject = Instantiate(prefab, rootObject.transform, false);
                viewerObject.SetActive(true);
            }
            else
            {
                viewerObject = new GameObject(contentType + " viewer");
                viewerObject.transform.SetParent(rootObject.transform, false);
                // A kind with no built-in type, such as Audio or Procedure, leaves an empty
                // object, so Setup below receives a null viewer.
                var viewerType = DefaultViewerType(contentType);
                if (viewerType != null)
                {
                    viewerObject.AddComponent(viewerType);
                }
            }
            // A setup error only produces a warning, and the root is returned half set up.
            var error = root.Setup(setup, viewerObject.GetComponent<ContentViewerBase>());
            if (error != null)
            {
                Debug.LogWarning($"[ContentViewerSpawner] {rootObject.name}: {error.ErrorText}");
            }
            // The layer panel goes under the root's UI root, and only for model viewers.
            if (ModelLayerUiPrefab != null && contentType == ContentType.Model)
            {
                Instantiate(ModelLayerUiPrefab, root.UIRoot.transform, false);
            }
            return root;
        }

        /// <summary>
        /// Document covers Pdf too, since the two are the same value; every unlisted kind gives
        /// null.
        /// </summary>
        private static Type DefaultViewerType(ContentType contentType)
        {
            switch (contentType)
            {
                case ContentType.Model:
                case ContentType.ModelExternal:
                case ContentType.Environment:
                    return typeof(ModelViewer);
                case ContentType.Image:
                    return typeof(Base2DViewer);
                case ContentType.Document:
                    return typeof(DocumentViewer);
                case ContentType.Video:
                    return typeof(VideoViewer);
                case ContentType.Portal:
                    return typeof(PortalViewer);
                case ContentType.Measurement:
                    return typeof(MeasurementHandleViewer);
                default:
                    return null;
            }
        }
    }
}
