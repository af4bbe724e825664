/*
 * Keeps one entry per content configuration UID in _entries. LoadConfigurations creates an entry
 * and, through LoadPrefab, builds its hidden original under the inactive root: a textured quad, a
 * video quad, or a model copied from the editor's cache or imported. AddInstance then copies that
 * original under the player's ProcedureElementsParent and records each copy by instance UID. The
 * other methods read those per-entry instance maps, or destroy originals and copies. A
 * configuration whose UID changes must go through RenameConfig, or its entry is no longer found
 * under the new UID.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using BelvoTo.ContentSystem;
using BelvoTo.ContentSystem.DataManagement;
using BelvoTo.ContentSystem.Viewers;
using BelvoTo.ModelImportExport;
using BelvoTo.Utilities;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Pelberia.Common.Procedures
{
    /// <summary>
    /// The loaded content of a procedure: each content configuration's file loaded once into a
    /// hidden original (a model, an image on a quad, a video player), and the instances placed in
    /// the procedure made as copies of it.
    /// </summary>
    public class ContentCache
    {
        /// <summary>
        /// LOADING is set before the load is awaited, and LOAD_FAILED entries are loaded again on
        /// the next LoadConfigurations call.
        /// </summary>
        public enum LoadState
        {
            NOT_LOADED,
            LOADING,
            LOADED,
            LOAD_FAILED,
        }

        public class ContentCacheEntry
        {
            public ContentConfiguration Configuration;
            public LoadState State = LoadState.NOT_LOADED;
            public string Error;
            public ContentBehaviour Prefab;
            /// <summary>
            /// Maps an instance UID to its placed copy. Unity objects destroyed elsewhere compare
            /// equal to null, which is why readers filter with b != null.
            /// </summary>
            public readonly Dictionary<string, ContentBehaviour> Instances = new Dictionary<string, ContentBehaviour>();
        }

        /// <summary>
        /// Keyed by configuration UID; RenameConfig moves an entry to a new key.
        /// </summary>
        private readonly Dictionary<string, ContentCacheEntry> _entries = new Dictionary<string, ContentCacheEntry>();
        private StorageManager _storageManager;
        /// <summary>
        /// In this class it is only handed on, by CreateFor.
        /// </summary>
        private object _loader;
        private Transform _prefabParent;

        /// <summary>Where workspace files come from, the space's loader, and the object the hidden originals are kept under.</summary>
        public void Init(StorageManager storageManager, object loader, Transform prefabParent)
        {
            _storageManager = storageManager;
            _loader = loader;
            _prefabParent = prefabParent;
        }

        /// <summary>A cache for one player that loads as this one does, keeping its originals under the given object.</summary>
        public ContentCache CreateFor(Transform prefabParent)
        {
            // The new cache starts with its own empty _entries, so nothing loaded here is shared
            // with it.
            var cache = new ContentCache();
            cache.Init(_storageManager, _loader, prefabParent);
            return cache;
        }

        /// <summary>
        /// A null UID gives null here instead of the ArgumentNullException that TryGetValue would
        /// throw.
        /// </summary>
        public ContentCacheEntry GetCacheEntry(string configurationUid) =>
            configurationUid != null && _entries.TryGetValue(configurationUid, out var entry) ? entry : null;

        /// <summary>The loaded original of a configuration (hidden), or null.</summary>
        public GameObject GetInstantiatedGameObject(string configurationUid) => GetCacheEntry(configurationUid)?.Prefab?.gameObject;

        public ContentBehaviour GetBehaviour(string configurationUid, string instanceUid)
        {
            var entry = GetCacheEntry(configurationUid);
            if (entry != null && instanceUid != null && entry.Instances.TryGetValue(instanceUid, out var behaviour))
            {
                return behaviour;
            }
            // When the configuration does not hold the instance, every entry is searched. No
            // match, including a null instanceUid, yields the default pair, whose Value is null.
            return _entries.Values.SelectMany(e => e.Instances).FirstOrDefault(i => i.Key == instanceUid).Value;
        }

        /// <summary>Every placed instance.</summary>
        public IEnumerable<ContentBehaviour> GetCache() => _entries.Values.SelectMany(entry => entry.Instances.Values).Where(b => b != null);

        internal IEnumerable<(ContentConfiguration, ContentInstance, ContentBehaviour)> GetInstances()
        {
            foreach (var entry in _entries.Values)
            {
                // Follows the configuration's own list, so copies no longer listed and listed
                // instances never placed are both skipped.
                foreach (var instance in entry.Configuration.Instances ?? new List<ContentInstance>())
                {
                    if (instance?.UID != null && entry.Instances.TryGetValue(instance.UID, out var behaviour) && behaviour != null)
                    {
                        yield return (entry.Configuration, instance, behaviour);
                    }
                }
            }
        }

        /// <summary>
        /// Loads the files of the configurations not loaded yet and places their instances. Null when
        /// all loaded; else the failures, one a line (a failed configuration is left without instances).
        /// </summary>
        public async Task<string> LoadConfigurations(ProcedurePlayer player, IEnumerable<ContentConfiguration> configurations, CancellationToken cancellationToken)
        {
            var errors = new List<string>();
            // Null configurations are skipped without an error message. The input is copied to a
            // list once, before any load is awaited.
            foreach (var configuration in configurations.Where(c => c != null).ToList())
            {
                // Cancellation is checked between configurations and also passed into each load.
                cancellationToken.ThrowIfCancellationRequested();
                // A missing UID is reported, and the remaining configurations still load.
                if (configuration.UID == null)
                {
                    errors.Add($"{configuration.FileName} has no UID");
                    continue;
                }
                var entry = GetCacheEntry(configuration.UID);
                // Loads again when there is no entry, when the entry holds a different
                // configuration object under the same UID (reference comparison), or when the last
                // attempt failed; LOADED and LOADING entries are kept.
                if (entry == null || entry.Configuration != configuration || entry.State == LoadState.LOAD_FAILED)
                {
                    // Remove destroys the old original and its copies, matching either the object
                    // or the UID.
                    Remove(configuration);
                    entry = new ContentCacheEntry { Configuration = configuration, State = LoadState.LOADING };
                    // The entry is stored before the await, so GetCacheEntry already sees it as
                    // LOADING during the load.
                    _entries[configuration.UID] = entry;
                    try
                    {
                        entry.Prefab = await LoadPrefab(player, configuration, cancellationToken);
                        entry.State = LoadState.LOADED;
                    }
                    catch (OperationCanceledException)
                    {
                        // Cancellation goes to the caller rather than being recorded as a load
                        // failure.
                        throw;
                    }
                    catch (Exception e)
                    {
                        entry.State = LoadState.LOAD_FAILED;
                        entry.Error = e.Message;
                        errors.Add($"{configuration.FileName}: {e.Message}");
                        Debug.LogWarning($"[ContentCache] Could not load {configuration.FileName}: {e.Message}");
                        // Skips placing instances; AddInstance would return null anyway without a
                        // Prefab.
                        continue;
                    }
                }
                foreach (var instance in configuration.Instances ?? new List<ContentInstance>())
                {
                    // Instances already placed under their UID are left as they are, so a repeated
                    // call only adds new ones. Edited positions are applied by ResetInstances or
                    // RebuildInstances instead.
                    if (instance?.UID != null && !entry.Instances.ContainsKey(instance.UID))
                    {
                        AddInstance(configuration, instance, player.Viewer, player.ProcedureElementsParent);
                    }
                }
            }
            return errors.Count == 0 ? null : string.Join("\n", errors);
        }

        private async Task<ContentBehaviour> LoadPrefab(ProcedurePlayer player, ContentConfiguration configuration, CancellationToken cancellationToken)
        {
            var (found, path) = configuration.ContentType == ContentType.Image
                ? player.LocalizedLoader.GetImagePath(configuration.FileName)
                : player.LocalizedLoader.GetContentPath(configuration.FileName, configuration.ContentType);
            if (!found)
            {
                // Thrown inside the caller's try, so it ends up as a LOAD_FAILED entry with this
                // message.
                throw new Exception($"no {configuration.ContentType} file {configuration.FileName} in the procedure");
            }

            var root = new GameObject(configuration.FileName);
            // Keeps the original hidden. Copies made with Instantiate start inactive as well.
            root.SetActive(false);
            // Falls back to the player's transform when Init gave no parent; false keeps the local
            // transform.
            root.transform.SetParent(_prefabParent != null ? _prefabParent : player.transform, false);
            GameObject model;
            switch (configuration.ContentType)
            {
                case ContentType.Image:
                    var (loaded, texture) = await path.LoadImageAsync(cancellationToken);
                    if (!loaded)
                    {
                        // The half-built root is destroyed before throwing, so nothing is left
                        // under the parent.
                        Object.Destroy(root);
                        throw new Exception("the image could not be read");
                    }
                    model = root;
                    // The root itself is the quad. It takes the built-in quad mesh and an unlit
                    // material holding the texture, and ImageController scales the vertices from
                    // the texture.
                    root.AddComponent<MeshFilter>().sharedMesh = GameObject.CreatePrimitive(PrimitiveType.Quad).GetComponent<MeshFilter>().sharedMesh;
                    root.AddComponent<MeshRenderer>().sharedMaterial = new Material(Shader.Find("Unlit/Texture")) { mainTexture = texture, name = configuration.FileName };
                    root.AddComponent<ImageController>().UpdateVertexScale(texture);
                    break;
                case ContentType.Video:
                    model = GameObject.CreatePrimitive(PrimitiveType.Quad);
                    model.name = "Video";
                    model.transform.SetParent(root.transform, false);
                    var video = model.AddComponent<FileVideoController>();
                    video.URL = "file://" + path;
                    video.enabled = false;
                    break;
                default:
                    // A model the editor made from this file already (a new import) is copied, not read again.
                    var cached = ContentSystemManager.Instance != null ? ContentSystemManager.Instance.StorageManager?.GetUnityObjectFromCache(path) : null;
                    if (cached != null)
                    {
                        // The editor's cached object is copied, not reused, and the copy is
                        // switched on; it stays hidden through the inactive root.
                        model = Object.Instantiate(cached);
                        model.name = cached.name;
                        model.SetActive(true);
                    }
                    else
                    {
                        var (succeeded, loadedModel, exception) = await MonoSingleton<ModelImportExportSingleton>.Instance.Importer.LoadModelAsync(path, null);
                        if (!succeeded)
                        {
                            Object.Destroy(root);
                            // The importer's own exception is rethrown when it gives one.
                            throw exception ?? new Exception("the model could not be read");
                        }
                        model = loadedModel;
                    }
                    model.transform.SetParent(root.transform, false);
                    ModelCleaner.CleanNameRecursively(model.transform);
                    break;
            }
            var behaviour = root.AddComponent<ContentBehaviour>();
            // The root's ContentBehaviour is the prefab copied by AddInstance, set up with the
            // local path, the model and the file name as title.
            behaviour.InitializePrefab(this, new ContentSetup { LocalFilePath = path, Model = model, Title = configuration.FileName }, configuration);
            return behaviour;
        }

        /// <summary>Places one more instance of a loaded configuration.</summary>
        public ContentBehaviour AddInstance(ContentConfiguration configuration, ContentInstance instance, ProcedureViewer viewer, Transform parent)
        {
            var entry = GetCacheEntry(configuration.UID);
            // Null when the configuration has no loaded original (no entry, a failed load, or one
            // still loading) or when the instance has no UID.
            if (entry?.Prefab == null || instance?.UID == null)
            {
                return null;
            }
            // The copy takes the prefab's local position under the new parent, since
            // worldPositionStays is false.
            var copy = Object.Instantiate(entry.Prefab.gameObject, parent, false);
            var behaviour = copy.GetComponent<ContentBehaviour>();
            behaviour.InitializeInstance(this, configuration, instance, viewer, entry.Prefab);
            // Callers here avoid overwriting a placed copy: LoadConfigurations checks the key
            // first, and RebuildInstances clears the map first.
            entry.Instances[instance.UID] = behaviour;
            return behaviour;
        }

        public void DeleteInstance(string instanceUid, ContentConfiguration configuration)
        {
            var entry = GetCacheEntry(configuration?.UID);
            // An unknown configuration or instance does nothing. The map entry is removed even
            // when its object is already destroyed.
            if (entry != null && instanceUid != null && entry.Instances.TryGetValue(instanceUid, out var behaviour))
            {
                entry.Instances.Remove(instanceUid);
                if (behaviour != null)
                {
                    Object.Destroy(behaviour.gameObject);
                }
            }
        }

        /// <summary>The configuration's UID changed: its entry is kept under the new one.</summary>
        public void RenameConfig(ContentConfiguration configuration, string newId)
        {
            // Found by object reference, because the stored key is the old UID.
            var entry = _entries.Values.FirstOrDefault(e => e.Configuration == configuration);
            if (entry == null)
            {
                return;
            }
            foreach (var key in _entries.Where(kv => kv.Value == entry).Select(kv => kv.Key).ToList())
            {
                _entries.Remove(key);
            }
            // Afterwards LoadConfigurations finds the entry only when the configuration's UID
            // equals newId. Otherwise Remove matches it by reference and it is loaded again.
            // Example: an entry under "a" renamed to "b" leaves only {"b": entry}.
            _entries[newId] = entry;
        }

        /// <summary>Takes a configuration's original and instances out.</summary>
        public void Remove(ContentConfiguration configuration)
        {
            // Keys are listed first so the dictionary is not changed while it is enumerated.
            foreach (var key in _entries.Where(kv => kv.Value.Configuration == configuration || kv.Key == configuration?.UID).Select(kv => kv.Key).ToList())
            {
                DestroyEntry(_entries[key]);
                _entries.Remove(key);
            }
        }

        /// <summary>Makes a configuration's instances again from its original, where they are configured.</summary>
        public void RebuildInstances(ProcedurePlayer player, ContentConfiguration configuration)
        {
            // A configuration that is not cached is left alone.
            var entry = GetCacheEntry(configuration.UID);
            if (entry == null)
            {
                return;
            }
            foreach (var behaviour in entry.Instances.Values.Where(b => b != null))
            {
                Object.Destroy(behaviour.gameObject);
            }
            entry.Instances.Clear();
            foreach (var instance in configuration.Instances ?? new List<ContentInstance>())
            {
                // If the entry has no Prefab, AddInstance returns null and the configuration ends
                // up with no instances.
                AddInstance(configuration, instance, player.Viewer, player.ProcedureElementsParent);
            }
        }

        /// <summary>Puts every instance back where its configuration places it (after a rollback).</summary>
        public void ResetInstances(ProcedurePlayer player)
        {
            foreach (var entry in _entries.Values)
            {
                foreach (var instance in entry.Configuration.Instances ?? new List<ContentInstance>())
                {
                    // Only instances that are both configured and placed are reset.
                    if (instance?.UID != null && entry.Instances.TryGetValue(instance.UID, out var behaviour) && behaviour != null)
                    {
                        // Copies moved under another parent are put back under the procedure's
                        // elements first.
                        if (behaviour.transform.parent != player.ProcedureElementsParent)
                        {
                            behaviour.transform.SetParent(player.ProcedureElementsParent, false);
                        }
                        behaviour.ReflectInstanceConfig(instance);
                    }
                }
            }
        }

        public void Clear(ProcedurePlayer player)
        {
            foreach (var entry in _entries.Values)
            {
                DestroyEntry(entry);
            }
            // Every original and copy is destroyed; later LoadConfigurations calls load from
            // scratch.
            _entries.Clear();
        }

        private static void DestroyEntry(ContentCacheEntry entry)
        {
            foreach (var behaviour in entry.Instances.Values.Where(b => b != null))
            {
                // Object.Destroy takes effect at the end of the frame.
                Object.Destroy(behaviour.gameObject);
            }
            entry.Instances.Clear();
            if (entry.Prefab != null)
            {
                Object.Destroy(entry.Prefab.gameObject);
            }
        }

        public string Describe()
        {
            // One item per entry, such as "pump.fbx (c1) LOADED x2" for a loaded configuration
            // with two placed copies.
            return string.Join(", ", _entries.Select(kv => $"{kv.Value.Configuration.FileName} ({kv.Key}) {kv.Value.State} x{kv.Value.Instances.Count}"));
        }
    }
}
