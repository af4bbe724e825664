using System.Collections.Generic;
using System.Linq;
using System.Text;
using Common.Procedures.Utility;
using UnityEngine;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.Viewers;

namespace Pelberia.Common.Procedures
{
/// <summary>
/// Holds references to GameObjects within a loaded procedure or courseware "session".
/// These references are established from project data, typically by ID, but it could be any expression.
/// </summary>
public class ProcedureReferenceManager
{
    public const string ModelPivotName = "ModelRoot";
    public const string PhotoBoothContentParent = "PhotoBoothContentParent";

    private readonly Dictionary<string, GameObject> _references = new Dictionary<string, GameObject>();
    private readonly Dictionary<Transform, string> _transformToAlias = new Dictionary<Transform, string>();

    private readonly Dictionary<string, CachedPosition> _cachedPositions = new Dictionary<string, CachedPosition>();

    /// <summary>
    /// Stores local position, rotation, scale and parent, so a transform can be put back where it
    /// started even after it was reparented.
    /// </summary>
    public class CachedPosition
    {
        public Vector3 Position { get; }
        public Quaternion Rotation { get; }
        public Vector3 Scale { get; }
        public Transform Parent { get; }


        public CachedPosition(Transform t)
        {
            Position = t.localPosition;
            Rotation = t.localRotation;
            Scale = t.localScale;
            Parent = t.parent;
        }

        public void ResetTransform(Transform t)
        {
            // Reparents before the locals are written, and worldPositionStays is false, so the
            // stored local values keep the meaning they had under the original parent.
            t.SetParent(Parent, false);
            t.localPosition = Position;
            t.localRotation = Rotation;
            t.localScale = Scale;
        }
    }

    public CachedPosition GetStartPosition(string reference)
    {
        return _cachedPositions.TryGetValue(reference, out var cachedPosition) ? cachedPosition : null;
    }

    /// <summary>
    /// Each material is cloned with new Material, so later edits to the renderer's shared materials
    /// do not change the cached originals.
    /// </summary>
    public class CachedMaterialList
    {
        public List<Material> Materials = new List<Material>();

        public CachedMaterialList(Material[] materials)
        {
            Materials.Clear();
            for (var i = 0; i < materials.Length; i++)
            {
                Materials.Add(new Material(materials[i]));
            }
        }
    }

    readonly Dictionary<string, CachedMaterialList> _cachedMaterials = new Dictionary<string, CachedMaterialList>();

    public CachedMaterialList GetOriginalMaterial(string reference)
    {
        return _cachedMaterials.GetValueOrDefault(reference);
    }

    /// <summary>
    /// The root is registered under the UID with its prefix removed. Descendants get keys built
    /// from that root key, like "key/Child/Sub". An empty or whitespace UID is logged and nothing
    /// is registered.
    /// </summary>
    public void AddInstance(ContentBehaviour contentBehaviour, ContentInstance contentInstance,
        ContentConfiguration contentConfiguration)
    {
        var key = ProcedureIDSet.RemovePrefix(contentInstance.UID);
        if (string.IsNullOrWhiteSpace(key))
        {
            Debug.LogError("[ProcedureReferenceManager] Found empty contentInstance uid. Bailing out...");
            return;
        }

        // Add the actual ROOT here.
        key = AddToDictionary(key, contentBehaviour.gameObject);
        _transformToAlias[contentBehaviour.transform] = contentInstance.Alias;

        HierarchyChangedNotifier.EnsureComponentRecursively(contentBehaviour.gameObject);

        // Then add all other things
        AddRecursively(contentBehaviour.transform, key);
    }

    /// <summary>
    /// Attempts to get the GameObject for a library, reference, or procedure entity ID.
    /// </summary>
    /// <param name="reference">Could be a reference or an entity ID or a library reference</param>
    /// <param name="silent"></param>
    /// <returns></returns>
    public GameObject GetGameObject(string reference, bool silent = false)
    {
        if (reference == null)
        {
            return null;
        }

        if (_references.TryGetValue(reference, out var gameObject))
        {
            return gameObject;
        }

        if (!silent)
        {
            Debug.LogError($"[{nameof(ProcedureReferenceManager)}] Could not find Procedure object with reference: " +
                           reference);
        }

        return null;
    }

    /// <summary>
    /// Returns null when the reference resolves or is null, and otherwise returns an error message.
    /// go is set only on success.
    /// </summary>
    public string GetValidityOfReference(string reference, out GameObject go)
    {
        go = null;
        if (reference == null)
        {
            return null;
        }

        if (_references.TryGetValue(reference, out go))
        {
            return null;
        }

        return $"Could not find \"{reference}\"";
    }

    public void Clear()
    {
        _references.Clear();
        _transformToAlias.Clear();

        _cachedPositions.Clear();
        _cachedMaterials.Clear();
    }

    /// <summary>
    /// depth becomes 1 for the direct children of the root. Any subtree with a
    /// DisplayHierarchyTransformBlocker, including its descendants, is skipped.
    /// </summary>
    private void AddRecursively(Transform parent, string path, int depth = 0)
    {
        depth++;
        foreach (Transform child in parent)
        {
            if (child.gameObject.GetComponent<DisplayHierarchyTransformBlocker>())
            {
                continue;
            }
            // Handle name clashes by appending a suffix on the dictionary key, not the actual GameObject.name.

            var newPath = path;
            var pathReferenceForDescendentsAndUs = newPath;
            // This renames the real GameObject, not just the key.
            child.name = ModelCleaner.GetCleanName(child.name);
            newPath += "/" + child.name;
            newPath = AddToDictionary(newPath, child.gameObject);
            
                
            // Hacky hack: all this extra dictionary juggling is needed because how model importer works, these root level
            // objects have generated names like "Model 0001", and we are essentially removing this name from the reference
            // dictionary to make lookups cleaner.
            
            // This is a concession because backend procedure builder will fight us if we inject the artist names when
            // they are already part of the procedure.
            if (!(depth == 1 && child.name == ModelPivotName))
            {
                pathReferenceForDescendentsAndUs = newPath;
            }

            AddRecursively(child, pathReferenceForDescendentsAndUs, depth);
        }
    }

    public void OutputToConsole()
    {
        var sb = new StringBuilder();
        sb.AppendLine($"[{nameof(ProcedureReferenceManager)}] All references:");
        foreach (var refKVP in _references)
        {
            sb.AppendLine(refKVP.Key + " -> " + refKVP.Value.name);
        }

        Debug.Log(sb.ToString());
    }

    /// <summary>
    /// The first registration of a key wins for the cached position and materials. Because keys are
    /// made unique before Add, the cache is always fresh per key unless the dictionaries are out of
    /// step.
    /// </summary>
    private string AddToDictionary(string key, GameObject value)
    {
        // Make keys unique and consumable directly by Procedures.
        key = GetAutoRenamedInstanceNameInDict(_references, key);
        _references.Add(key, value);

        if (!_cachedPositions.TryGetValue(key, out var cachedPosition))
        {
            _cachedPositions.Add(key, new CachedPosition(value.transform));
        }

        var renderer = value.GetComponent<Renderer>();
        if (renderer != null && !_cachedMaterials.TryGetValue(key, out var cachedMaterials))
        {
            _cachedMaterials.Add(key, new CachedMaterialList(renderer.sharedMaterials));
        }

        return key;
    }

    /// <summary>
    /// Existing key "a" yields "a_0000", then "a_0001", and so on. A key that is not already
    /// present is returned unchanged.
    /// </summary>
    public static string GetAutoRenamedInstanceNameInDict<T>(Dictionary<string,T> refs, string key)
    {
        // Make keys unique and consumable directly by Procedures.
        if (refs.ContainsKey(key))
        {
            var i = 0;
            var formattedName = $"{key}_{i++:0000}";
            while (refs.ContainsKey(formattedName))
            {
                formattedName = $"{key}_{i++:0000}";
            }

            key = formattedName;
        }

        return key;
    }

    public string GetReference(GameObject gameObject)
    {        
        // This is a linear search. If one GameObject sits under several keys, the first match in
        // enumeration order is returned.
        if (_references.TryFirstOrDefault(kvp => kvp.Value == gameObject, out var item))
        {
            return item.Key;
        }

        return null;
    }

    public string TransformToInstanceAlias(Transform transform)
    {
        return _transformToAlias.TryGetValue(transform, out var alias) ? alias : null;
    }

    /// <summary>
    /// With no alias given, it uses the cleaned file name, or "New Instance" if that is empty. If
    /// that is taken, it tries "Name 1" through "Name 999". When all of those are taken, it returns
    /// the base name even though it clashes.
    /// </summary>
    public string GetAliasOrConfigID(string alias, ContentConfiguration configuration)
    {
        if (!string.IsNullOrWhiteSpace(alias))
        {
            return alias;
        }

        alias = ModelCleaner.GetCleanName(configuration.FileName);
        if (string.IsNullOrWhiteSpace(alias))
        {
            alias = "New Instance";
        }

        var set = configuration.Instances.Select(instance => instance.Alias).ToHashSet();

        if (!set.Contains(alias))
        {
            return alias;
        }

        for (var i = 1; i < 1000; i++)
        {
            if (!set.Contains($"{alias} {i}"))
            {
                return $"{alias} {i}";
            }
        }

        return alias;
    }

    public string GetValidityOfAlias(string instanceAlias)
    {
        if (string.IsNullOrWhiteSpace(instanceAlias))
        {
            return "Alias may not be empty";
        }

        // The '/' is rejected because reference keys use it as the path separator.
        if (instanceAlias.Contains('/'))
        {
            return "The '/' character is not allowed in an alias";
        }

        return null;
    }
}
}
