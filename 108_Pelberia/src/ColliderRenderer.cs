/*
 * Draws debug meshes for box, sphere and capsule colliders every frame with Graphics.DrawMesh.
 * Drawing happens while the global static toggle is on or, per instance, when handpicked colliders
 * are enabled. Each enabled instance registers in a static list, and changing ShowColliders
 * re-collects colliders on every registered instance before raising the change event. Refresh
 * fills a per-instance set from the socket collider plus either the handpicked list or every child
 * collider of TrackObject. LateUpdate filters that set through PrecheckCollider and dispatches by
 * collider type to static helpers that build a world matrix. The meshes are created once, on the
 * first Init, and shared by all instances.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;

public class ColliderRenderer : MonoBehaviour
{
    /// <summary>
    /// Raised with the new value only after the registered instances have refreshed.
    /// </summary>
    public static event Action<bool> OnShowCollidersChanged;

    private static bool _showColliders;
    public static bool ShowColliders
    {
        get { return _showColliders; }
        set
        {
            // Assigning the current value again does nothing: there is no refresh and no event.
            if (value == _showColliders)
                return;

            _showColliders = value;
            // Runs before the event fires, so the instances have re-collected their colliders by
            // the time listeners are notified.
            RefreshColliderRenderers();
            OnShowCollidersChanged?.Invoke(_showColliders);
        }
    }

    /// <summary>
    /// Registry of enabled instances, kept in step by OnEnable and OnDisable.
    /// </summary>
    private static List<ColliderRenderer> _colliderRenderers = new List<ColliderRenderer>();

    /// <summary>
    /// Used for solid colliders; _triggerMaterial replaces it for colliders with isTrigger set.
    /// </summary>
    [SerializeField] private Material _material;
    [SerializeField] private Material _triggerMaterial;
    /// <summary>
    /// Keeps values that were serialized under the old field name.
    /// </summary>
    [FormerlySerializedAs("_trackObject")]
    [SerializeField] public Transform TrackObject;
    /// <summary>
    /// A set, so a collider found both as SocketCollider and as a child is drawn only once.
    /// </summary>
    private HashSet<Collider> _colliders = new HashSet<Collider>();

    /// <summary>
    /// When true, Refresh takes HandpickedColliders instead of scanning TrackObject, and LateUpdate
    /// draws even while ShowColliders is off.
    /// </summary>
    [SerializeField] private bool _drawHandpickedColliders = false;
    public List<Collider> HandpickedColliders;
    public BoxCollider SocketCollider;

    // Meshes used to render the colliders
    private static Mesh _boxMesh = null;
    private static Mesh _sphereMesh = null;
    private static Mesh _capsuleMeshTop = null;
    private static Mesh _capsuleMeshMid = null;

    // Parameters required for generating primitive meshes
    private int _longitudes = 32;
    /// <summary>
    /// Resolution of the capsule meshes: 32 by 8 gives 33 × 9 = 297 vertices and 32 × 8 = 256 quads
    /// for each hemisphere.
    /// </summary>
    private int _latitudes = 8;
    /// <summary>
    /// Captured once in Init from the GameObject's layer, so later layer changes are not picked up.
    /// </summary>
    private int _renderLayer;

    // Initialization flag
    private bool _initialized = false;

    /// <summary>
    /// Does nothing while the toggle is off; otherwise each registered instance rebuilds its
    /// collider set.
    /// </summary>
    public static void RefreshColliderRenderers()
    {
        if (!_showColliders)
            return;

        foreach (var colliderRenderer in _colliderRenderers)
        {
            colliderRenderer.Refresh();
        }
    }

    /// <summary>
    /// Called lazily from the first Refresh, which OnEnable triggers.
    /// </summary>
    private void Init()
    {
        _initialized = true;

        if (TrackObject == null)
        {
            TrackObject = transform;
        }

        _renderLayer = gameObject.layer;

        // Ensure that we only create meshes once, instead of re-creating them for every collider renderer.
        if (_boxMesh == null)
        {
            // A null _boxMesh stands for all four meshes, because CreateAllMeshes assigns them
            // together.
            CreateAllMeshes();
        }
    }

    public void AddCollider(Collider collider)
    {
        // Only spend time tracking colliders if we are actively rendering
        if (!_showColliders)
            return;

        // Adding a duplicate is a no-op. The next Refresh clears the set, so a collider added here
        // only survives if Refresh finds it again.
        _colliders.Add(collider);
    }

    public void RemoveCollider(Collider collider)
    {
        _colliders.Remove(collider);
    }

    /// <summary>
    /// Picks a drawing path from the collider's runtime type and hands the mesh, world matrix and
    /// material to renderAction. Any other collider type, such as a mesh collider, only logs a
    /// warning.
    /// </summary>
    public static void RenderCollider(Collider collider, Material material, Action<Mesh, Matrix4x4, Material> renderAction)
    {
        switch (collider)
        {
            case BoxCollider boxCollider:
                RenderBox(boxCollider, material, renderAction);
                break;
            case SphereCollider sphereCollider:
                RenderSphere(sphereCollider, material, renderAction);
                break;
            case CapsuleCollider capsuleCollider:
                RenderCapsule(capsuleCollider, material, renderAction);
                break;
            default:
                Debug.LogWarning($"Can't draw collider of type: {collider.GetType()} {collider}", collider);
                break;
        }
    }

    /// <summary>
    /// Clears all the colliders, and finds all the children colliders again.
    /// Useful for when the colliders have been added/removed at runtime.
    /// </summary>
    public void Refresh()
    {
        // Init runs exactly once, on the first Refresh.
        if (!_initialized)
        {
            Init();
        }

        _colliders.Clear();
        if (SocketCollider != null)
            _colliders.Add(SocketCollider);

        if (_drawHandpickedColliders)
        {
            // HandpickedColliders must be non-null while this flag is set, since UnionWith rejects
            // null. Returning early skips the TrackObject scan.
            _colliders.UnionWith(HandpickedColliders);
            return;
        }
        if (TrackObject == null)
            return;
        // Passing true includes inactive children; PrecheckCollider still skips them each frame.
        var colliders = TrackObject.GetComponentsInChildren<Collider>(true);
        _colliders.UnionWith(colliders);

    }

    /// <summary>
    /// Meshes that need to be rendered are pre-computed.
    /// This is to prevent allocations during runtime rendering.
    /// </summary>
    private void CreateAllMeshes()
    {
        // A temporary primitive is created only to borrow Unity's built-in shared mesh. The
        // GameObject is destroyed, but the shared mesh stays.
        var box = GameObject.CreatePrimitive(PrimitiveType.Cube);
        _boxMesh = box.GetComponent<MeshFilter>().sharedMesh;
        Destroy(box);

        var sphere = GameObject.CreatePrimitive(PrimitiveType.Sphere);
        _sphereMesh = sphere.GetComponent<MeshFilter>().sharedMesh;
        Destroy(sphere);

        // The top mesh is a unit hemisphere. The middle mesh, with one latitude and no bending, is
        // an open unit-radius tube running from y 0 to 1.
        _capsuleMeshTop = BuildCircularMesh(_longitudes, _latitudes);
        _capsuleMeshMid = BuildCircularMesh(_longitudes, 1, false);
    }

    /// <summary>
    /// Utility function for building circular meshes,
    /// Used for building the sphere, and capsule caps.
    /// </summary>
    private Mesh BuildCircularMesh(int longitudes, int latitudes, bool bend = true)
    {
        var mesh = new Mesh();
        var vertices = new List<Vector3>();
        var indices = new List<int>();

        var vertexIndex = 0;
        // Builds a grid of (longitudes + 1) × (latitudes + 1) vertices. The first and last columns
        // sit at angles 0 and 2π, so they share positions and close the seam.
        for (var m = 0; m <= longitudes; m++)
        {
            for (var n = 0; n <= latitudes; n++)
            {
                var longitudeProgress = (float)m / longitudes;
                var latitudeProgress = (float)n / latitudes;

                var longitudeAngle = (float)Math.PI * 2 * longitudeProgress;
                // Latitude only sweeps from 0 to π/2, so the bent mesh runs from the equator at y
                // 0 to the pole at y 1.
                var latitudeAngle = (float)Math.PI / 2 * latitudeProgress;

                var circle = new Vector2(Mathf.Cos(longitudeAngle), Mathf.Sin(longitudeAngle));
                // Without bending, every ring keeps radius 1 and is stacked at height
                // latitudeProgress.
                var position = bend
                                   ? new Vector3(Mathf.Cos(latitudeAngle) * circle.x, Mathf.Sin(latitudeAngle), Mathf.Cos(latitudeAngle) * circle.y)
                                   : new Vector3(circle.x, latitudeProgress, circle.y);

                // Each column holds latitudes + 1 vertices. With 8 latitudes, index − 10 and index
                // − 9 are the previous column at rows n − 1 and n, and index − 1 is this column at
                // row n − 1.
                if (m > 0 && n > 0)
                    AddQuad(indices, vertexIndex - latitudes - 2, vertexIndex - latitudes - 1, vertexIndex, vertexIndex - 1);

                // Incremented after AddQuad, so during AddQuad it already equals the index the
                // current vertex receives.
                vertexIndex++;
                vertices.Add(position);
            }
        }

        mesh.SetVertices(vertices);
        mesh.SetIndices(indices, MeshTopology.Quads, 0);
        mesh.RecalculateNormals();
        mesh.RecalculateBounds();
        return mesh;
    }

    private void AddQuad(List<int> indices, int a, int b, int c, int d)
    {
        indices.Add(a);
        indices.Add(b);
        indices.Add(c);
        indices.Add(d);
    }

    private void LateUpdate()
    {
        // Handpicked colliders are drawn even with the global toggle off, because Refresh gathered
        // them regardless of it.
        if (!_showColliders && !_drawHandpickedColliders)
            return;

        RenderColliders(_colliders);
    }

    private void RenderColliders(IEnumerable<Collider> colliders)
    {
        foreach (var thisCollider in colliders)
        {
            if (PrecheckCollider(thisCollider, out var material)) // Combined null and visibility checks
                RenderCollider(thisCollider, material, Render);
        }
    }

    /// <summary>
    /// Checks to run before rendering any set of collider data.
    /// Returns whether the collider is safe to render.
    /// </summary>
    private bool PrecheckCollider(Collider collider, out Material material)
    {
        material = _material;
        // Unity's overloaded null check also treats destroyed colliders as null. Disabled
        // colliders and inactive objects are skipped too.
        var valid = collider != null && collider.enabled && collider.gameObject.activeInHierarchy;
        if (valid && collider.isTrigger)
        {
            material = _triggerMaterial;
        }

        return valid;
    }

    /// <summary>
    /// Renders a whole capsule by rendering 3 circular parts:
    /// 2 flipped hemispheres, and a tube.
    /// </summary>
    private static void RenderCapsule(
        CapsuleCollider collider,
        Material        material,
        Action<Mesh, Matrix4x4, Material> renderAction)
    {

        // Assume that no transformations around the X and Z axis have occurred, because handling them would be rather complex.
        var position = collider.center;
        var radius = collider.radius;
        var height = collider.height;
        var direction = collider.direction;

        // Direction 0, 1 and 2 are the X, Y and Z axes. A 90° turn about Z or X lays the local up
        // axis along X or Z.
        var dirRotation = Quaternion.Euler(direction == 2 ? 90 : 0, 0, direction == 0 ? 90 : 0);
        // Offset from the center to each hemisphere's center. For example, height 2 and radius 0.5
        // give 0.5 along the axis.
        var orientation = dirRotation * Vector3.up * (height * 0.5f - radius);
        var topMatrix = Matrix4x4.TRS(position + orientation, dirRotation, radius * Vector3.one);
        var bottomMatrix = Matrix4x4.TRS(position - orientation,
                                         dirRotation * Quaternion.Euler(180, 0, 0),
                                         radius * Vector3.one);
        // The tube starts at the bottom cap's center, and its unit height is scaled to height − 2
        // × radius. Height 2 with radius 0.5 gives 1, which reaches the top cap.
        var midMatrix = Matrix4x4.TRS(position - orientation, dirRotation, new Vector3(radius, height - 2 * radius, radius));

        var top = collider.transform.localToWorldMatrix * topMatrix;
        var bottom = collider.transform.localToWorldMatrix * bottomMatrix;
        var middle = collider.transform.localToWorldMatrix * midMatrix;

        renderAction.Invoke(_capsuleMeshTop, top, material);
        renderAction.Invoke(_capsuleMeshTop, bottom, material);
        renderAction.Invoke(_capsuleMeshMid, middle, material);
    }

    private static void RenderSphere(SphereCollider collider, Material material, Action<Mesh, Matrix4x4, Material> renderAction)
    {
        // Unity's built-in sphere has diameter 1, hence radius × 2.
        var sphereMatrix = collider.transform.localToWorldMatrix *
                           Matrix4x4.TRS(collider.center, Quaternion.identity, collider.radius * 2 * Vector3.one);
        renderAction.Invoke(_sphereMesh, sphereMatrix, material);
    }

    private static void RenderBox(BoxCollider collider, Material material, Action<Mesh, Matrix4x4, Material> renderAction)
    {
        // The built-in cube is 1 unit per side, so collider.size scales it directly.
        var boxMatrix = collider.transform.localToWorldMatrix * Matrix4x4.TRS(collider.center, Quaternion.identity, collider.size);
        renderAction.Invoke(_boxMesh, boxMatrix, material);
    }

    /// <summary>
    /// Rendering a mesh. Can only be done with a material.
    /// </summary>
    private void Render(Mesh mesh, Matrix4x4 matrix, Material material)
    {
        // DrawMesh only queues the mesh for the current frame, which is why drawing repeats in
        // every LateUpdate.
        Graphics.DrawMesh(mesh, matrix, material, _renderLayer);
    }

    private void OnEnable()
    {
        _colliderRenderers.Add(this);
        // Collects colliders as soon as the object is enabled.
        Refresh();
    }

    private void OnDisable()
    {
        // The collider set is kept while disabled; LateUpdate does not run then anyway.
        _colliderRenderers.Remove(this);
    }
}
