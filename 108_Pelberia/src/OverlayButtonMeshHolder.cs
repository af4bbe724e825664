using UnityEngine;
using BelvoTo.ContentSystem.Viewers;

/// <summary>
/// Resolves a mesh renderer for highlighting this entry, and owns only a primitive it built itself,
/// never a renderer it merely found.
/// </summary>
public class OverlayButtonMeshHolder : MonoBehaviour
{
    private GameObject _highlightGameObject;

    // Mesh renderer resolved to represent the highlight
    private MeshRenderer _targetMeshRenderer;

    // Primitive instantiated at runtime to act as the highlight
    private GameObject _addedHighlightMeshGameObject;

    /// <summary>
    /// Built primitives are parented under viewer objects, so they would outlive this holder unless
    /// destroyed here.
    /// </summary>
    private void OnDestroy()
    {
        CleanUpBuiltMeshRenderer();
    }

    /// <summary>
    /// Get the highlight GameObject, resolving or building a suitable mesh renderer on demand.
    /// </summary>
    public GameObject HighlightGameObject
    {
        get => GetOrBuildMeshRenderer();
        // Setting a new object clears the cached renderer, so the getter resolves again from the
        // new object.
        set
        {
            CleanUpBuiltMeshRenderer();
            _highlightGameObject = value;
        }
    }

    private void CleanUpBuiltMeshRenderer()
    {
        // Only destroy if we created it
        if (_addedHighlightMeshGameObject != null)
        {
            // Destroy is deferred to the end of the frame, so the primitive can still be found in
            // the hierarchy during this frame.
            Destroy(_addedHighlightMeshGameObject);
            _addedHighlightMeshGameObject = null;
        }

        // Cleared even when the renderer was not ours, so the next get resolves again from the
        // current highlight object.
        _targetMeshRenderer = null;
    }

    /// <summary>
    /// Finds or builds a MeshRenderer suitable to represent the highlight.
    /// Returns a GameObject for call-sites that expect one.
    /// </summary>
    private GameObject GetOrBuildMeshRenderer()
    {
        // 1) Use cached renderer if still valid
        if (_targetMeshRenderer != null)
        {
            // Unity's null check makes this false once the renderer is destroyed, so a destroyed
            // renderer is resolved again.
            return _targetMeshRenderer.gameObject;
        }

        // 2) Fallback to whatever is stored in _highlightGameObject
        if (_highlightGameObject == null)
        {
            return null;
        }

        // 3) Try root first
        _targetMeshRenderer = _highlightGameObject.GetComponent<MeshRenderer>();
        if (_targetMeshRenderer != null)
        {
            return _targetMeshRenderer.gameObject;
        }

        // 4) Scan children (top-level and one level nested) for a viewer to build a highlight mesh from
        foreach (Transform childThatHasOwn in _highlightGameObject.transform)
        {
            IViewer viewer = childThatHasOwn.GetComponent<IViewer>();
            if (viewer != null)
            {
                _targetMeshRenderer = BuildViewerHighlightMesh(viewer);
                // Stops at the first viewer found, even when no mesh could be built; null is then
                // returned and nothing is cached, so the next get searches again.
                return _targetMeshRenderer?.gameObject;
            }

            // Check one level deeper
            foreach (Transform viewerHolder in childThatHasOwn)
            {
                viewer = viewerHolder.GetComponent<IViewer>();
                if (viewer != null)
                {
                    _targetMeshRenderer = BuildViewerHighlightMesh(viewer);
                    return _targetMeshRenderer?.gameObject;
                }
            }
        }

        // 5) Nothing viewer-specific found; return the original highlight GameObject.
        return _highlightGameObject;
    }

    /// <summary>
    /// Returns a renderer that starts disabled, or null when the viewer has no usable collider or
    /// RectTransform.
    /// </summary>
    private MeshRenderer BuildViewerHighlightMesh(IViewer viewer)
    {
        GameObject highlightGameObject = null;

        // Portal viewer highlight: reuse the portal frame renderer directly
        PortalViewer portalViewer = viewer as PortalViewer;
        if (portalViewer != null)
        {
            MeshRenderer portalFrameMeshRenderer = portalViewer.PortalFrame.GetComponent<MeshRenderer>();
            if (portalFrameMeshRenderer != null)
            {
                // The portal frame is returned without being recorded as added, so cleanup never
                // destroys it.
                return portalFrameMeshRenderer;
            }
        }

        // 3D viewer highlight: use the viewer's collider bounds as a highlight cube
        if (viewer.Is3DViewer())
        {
            BoxCollider viewerCollider;
            GenericJsonViewer genericJsonViewer = viewer as GenericJsonViewer;
            if (genericJsonViewer != null)
            {
                viewerCollider = genericJsonViewer.GetComponent<BoxCollider>();
            }
            else
            {
                viewerCollider = viewer.ContentCollider;
            }

            if (viewerCollider != null)
            {
                highlightGameObject = GameObject.CreatePrimitive(PrimitiveType.Cube);
                highlightGameObject.name = "ContentList 3D Viewer Highlight Element";
                // Parented under the collider so that the collider's center and size, which are
                // local to the collider's transform, carry over as local position and scale.
                highlightGameObject.transform.SetParent(viewerCollider.transform);
                highlightGameObject.transform.localPosition = viewerCollider.center;
                highlightGameObject.transform.localScale = viewerCollider.size;
                highlightGameObject.transform.localRotation = Quaternion.identity;
                // The cube's own collider is disabled so the highlight does not catch raycasts or
                // block the viewer.
                highlightGameObject.GetComponent<BoxCollider>().enabled = false;
            }
        }
        else
        {
            // 2D viewer highlight: quad matching the viewer's RectTransform size
            Base2DViewer viewer2dReference = viewer as Base2DViewer;
            if (viewer2dReference != null)
            {
                RectTransform viewerRectTransform = viewer2dReference.GetComponent<RectTransform>();

                if (viewerRectTransform != null)
                {
                    highlightGameObject = GameObject.CreatePrimitive(PrimitiveType.Quad);
                    highlightGameObject.name = "ContentList 2D Viewer Highlight Element";
                    // Sized first under the RectTransform so that sizeDelta gives the scale in
                    // that local space, e.g. 400 by 300 gives a quad of 400 by 300 units.
                    highlightGameObject.transform.SetParent(viewerRectTransform);
                    highlightGameObject.transform.localPosition = Vector3.zero;
                    highlightGameObject.transform.localScale = viewerRectTransform.sizeDelta;
                    highlightGameObject.transform.localEulerAngles = Vector3.zero;
                    // Reparented with world pose kept, then pushed to z -0.01 locally, just in
                    // front of the content, to avoid z-fighting.
                    highlightGameObject.transform.SetParent(_highlightGameObject.transform);
                    Vector3 highlightLocalPosition = highlightGameObject.transform.localPosition;
                    highlightGameObject.transform.localPosition = new Vector3(
                        highlightLocalPosition.x,
                        highlightLocalPosition.y,
                        -0.01f
                    );
                    highlightGameObject.GetComponent<Collider>().enabled = false;
                }
            }
        }

        MeshRenderer highlightMeshRenderer = highlightGameObject?.GetComponent<MeshRenderer>();
        if (highlightMeshRenderer == null)
        {
            return null;
        }

        highlightMeshRenderer.enabled = false;
        // Recorded so that cleanup destroys only what was built here.
        _addedHighlightMeshGameObject = highlightMeshRenderer.gameObject;

        return highlightMeshRenderer;
    }
}
