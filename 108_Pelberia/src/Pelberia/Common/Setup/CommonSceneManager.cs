/*
 * Bootstraps the app's scenes and switches the shared basic lighting. On Awake the singleton
 * persists itself, resolves build indices for the reception and basic light probe scenes, and
 * starts a chain. The chain additively loads one build index after another, from the highest build
 * index already loaded up to index 2. Reaching index 2 unloads index 0, makes index 2 active,
 * loads basic lighting and then the reception scene. Loads and unloads run as coroutines tracked
 * in the _loading and _unloading sets, so a load waits for a pending unload of the same index and
 * vice versa. Async wrappers turn each coroutine into an awaitable Task, and lighting switches are
 * serialized by a semaphore and registered with LightingStateHelper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using BelvoTo.Utilities;
using System.Linq;
using System.Threading.Tasks;
using System.Threading;
using Synergy.StateManager;
using Synergy.SynergyAppState;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;


namespace Pelberia.Common.Setup
{
    public class CommonSceneManager : MonoSingleton<CommonSceneManager>
    {

        /// <summary>
        /// Build index where the load chain stops; it becomes the active scene and triggers
        /// unloading of index 0.
        /// </summary>
        readonly int _activeScene = 2;
        /// <summary>
        /// Stays -1 when the path is not in the build settings; the reception step is then skipped
        /// and later load or unload requests hit the invalid-index branch.
        /// </summary>
        int _receptionScene = -1;
        int _basicLightProbesScene = -1;
        /// <summary>
        /// Upper bound for valid indices in LoadScene and UnloadScene.
        /// </summary>
        int _sceneBuildCount;

        public const string ReceptionSceneName = "Assets/Scenes/AddressableRooms/Reception/Reception.unity";
        public const string BasicLightProbesSceneName = "Assets/Scenes/TechnicalSceneLighting/TechnicalLight_Basic.unity";
        public const string TechnicalLayerSceneName = "Assets/Scenes/TechnicalLayer.unity";

        /// <summary>
        /// Indices with a load coroutine in progress; a second load request for the same index
        /// returns false at once instead of waiting.
        /// </summary>
        readonly HashSet<int> _loading = new();
        readonly HashSet<int> _unloading = new();
        bool _isInitialized;

        //Scene special lighting
        private PlatformState _platformState;
        private SynergyUserState _userState;
        /// <summary>
        /// Lets only one lighting switch run at a time, so loading and unloading the basic light
        /// scene cannot interleave.
        /// </summary>
        private readonly SemaphoreSlim _lightingLock = new(1, 1);
        /// <summary>
        /// Start and end probe counts passed to FlattenLightProbesInRange, computed after the first
        /// tetrahedralize that follows a load.
        /// </summary>
        private int _fromLightProbeCount;
        private int _toLightProbeCount;
        /// <summary>
        /// The flattened range covers this many probes at the end of the baked probe array.
        /// </summary>
        const int LightProbesInBasicLightScene = 16;
        private bool _basicLightTetrahedralized;

        /// <summary>
        /// Scene setup starts synchronously before the awaits; LightingStateHelper receives the
        /// loader and unloader only after both state singletons have resolved.
        /// </summary>
        async void Awake()
        {
            SetupSceneBuildIndices();
            StartSceneSetup();
            _platformState = await SynergyStateManager.GetSingletonAsync<PlatformState>(this);
            _userState = await SynergyStateManager.GetSingletonAsync<SynergyUserState>(this);
            LightingStateHelper.RecordLoaderAndUnloaderFunctions(SwitchToBasicSceneLighting, UnloadBasicSceneLighting, DetermineNeedForCombinedLighting);
        }

        /// <summary>
        /// Always reports that combined lighting is not needed.
        /// </summary>
        private bool DetermineNeedForCombinedLighting()
        {
            return false;
        }

        private void SetupSceneBuildIndices()
        {
            _sceneBuildCount = SceneManager.sceneCountInBuildSettings;
            for (int i = 0; i < _sceneBuildCount; i++)
            {
                Debug.Log("SceneBuildIndex:" + i + ": " + SceneUtility.GetScenePathByBuildIndex(i));
            }

            // GetBuildIndexByScenePath yields -1 for a path missing from the build settings.
            _receptionScene = SceneUtility.GetBuildIndexByScenePath(ReceptionSceneName);
            _basicLightProbesScene = SceneUtility.GetBuildIndexByScenePath(BasicLightProbesSceneName);
        }

        private void StartSceneSetup()
        {
            // Subscribes before starting the chain, so each bootstrap scene becomes active through
            // OnSceneLoadedEvent as it loads.
            DontDestroyOnLoad(gameObject);
            SceneManager.sceneLoaded += OnSceneLoadedEvent;
            StartSceneLoad();
        }

        private void StartSceneLoad()
        {
            // In the editor, an already open technical layer scene skips the chain and goes
            // straight to the active-scene step.
            if (Application.isEditor)
            {
                var scene = SceneManager.GetSceneByPath(TechnicalLayerSceneName);
                if (scene.IsValid())
                {
                    OnSceneLoaded(_activeScene);
                    return;
                }
            }
            int sceneIndex;
            // Searches downward for the highest loaded build index and resumes the chain there.
            // Index 0 is never tested, so with nothing above it loaded the loop ends at 0.
            // Example: with 0 and 1 loaded it calls OnSceneLoaded(1), which then loads 2.
            for (sceneIndex = _sceneBuildCount - 1; sceneIndex > 0; sceneIndex--)
            {
                var scene = SceneManager.GetSceneByPath(SceneManager.GetSceneByBuildIndex(sceneIndex).path);
                if (scene.IsValid())
                {
                    OnSceneLoaded(sceneIndex);
                    return;
                }
            }
            OnSceneLoaded(sceneIndex);
        }

        /// <summary>
        /// Recursive chain: 0 loads 1, OnSceneLoaded(1) loads 2, and OnSceneLoaded(2) activates and
        /// loads reception. An index above 2 before initialization does nothing, and a load that
        /// returns false stops the chain.
        /// </summary>
        private async void OnSceneLoaded(int sceneIndex)
        {
            Debug.Log("OnSceneLoaded " + sceneIndex);
            if (sceneIndex >= _activeScene)
            {
                if (_isInitialized)
                {
                    return;
                }

                if (sceneIndex == _activeScene)    // Make sure to unload temporary scenes after active scene is loaded
                {
                    await OnActiveSceneSet();
                }
                // Reception loads only after activation and lighting have finished.
                if (sceneIndex == _activeScene && _receptionScene != -1)
                {
                    await LoadSceneAsync(_receptionScene);
                }
            }
            else if (await LoadSceneAsync(++sceneIndex))
            {
                OnSceneLoaded(sceneIndex);
            }
        }

        private async Task OnActiveSceneSet()
        {
            // Unsubscribing first keeps the index 0 unload and the later reception and lighting
            // loads from changing the active scene.
            SceneManager.sceneLoaded -= OnSceneLoadedEvent;
            await UnloadSceneAsync(0);

            if (Application.isEditor)
            {
                // On the editor path the scene may still be loading here, so the helper waits for
                // it before activating.
                await EditorSetActiveScene(_activeScene);
            }
            else
            {
                SceneManager.SetActiveScene(SceneManager.GetSceneByBuildIndex(_activeScene));
                await SwitchToBasicSceneLighting();
            }

            // Once set, later OnSceneLoaded calls at or above index 2 return immediately.
            _isInitialized = true;
        }

        private void OnSceneLoadedEvent(Scene newScene, LoadSceneMode mode)
        {
            Debug.Log($"OnSceneLoaded {newScene.buildIndex}: {newScene.name ?? "NULL"} mode {mode}");
            // Scenes outside the build report -1 and are ignored; during bootstrap the newest of
            // indices 0 to 2 becomes active.
            if (newScene.buildIndex >= 0 && newScene.buildIndex <= _activeScene)
            {
                SceneManager.SetActiveScene(newScene);
            }
        }

        public async Task LoadReceptionScene()
        {
            await LoadSceneAsync(_receptionScene);
        }

        public async Task UnloadReceptionScene()
        {
            // During integration tests the reception scene stays loaded.
            if (_platformState != null && _platformState.IsIntegrationTest.Value)
            {
                return;
            }

            await UnloadSceneAsync(_receptionScene);
        }

        /// <summary>
        /// For an index that is not loaded, GetSceneByBuildIndex gives an invalid scene whose
        /// isLoaded is false.
        /// </summary>
        private bool IsSceneLoaded(int sceneIndex)
        {
            var scene = SceneManager.GetSceneByBuildIndex(sceneIndex);
            return scene.isLoaded;
        }

        /// <summary> Await loading a scene. Returns if a new load was done </summary>
        private async Task<bool> LoadSceneAsync(int sceneIndex)
        {
            // The TaskCompletionSource turns the coroutine callback into an awaitable result; the
            // coroutine runs on this component, so it completes only while this object stays alive
            // and active.
            var tcs = new TaskCompletionSource<bool>();
            StartCoroutine(LoadScene(sceneIndex, (s, newLoad) => tcs.SetResult(newLoad)));
            await tcs.Task;
            return tcs.Task.Result;
        }

        /// <summary> Loads a scene by build index using LoadScene async. Occurs an extra time when the scene hasn't been unloaded yet. Returns whether a new load was done </summary>
        private IEnumerator LoadScene(int sceneIndex, System.Action<int,bool> callback = null)
        {
            // Every request waits one frame before any check.
            yield return null;

            // Invalid index
            if (sceneIndex < 0 || sceneIndex > _sceneBuildCount - 1)
            {
                callback?.Invoke(sceneIndex, false);
                yield break;
            }

            while (_unloading.Contains(sceneIndex))
            {
                if (Time.frameCount % 100 == 0)
                {
                    Debug.Log($"Waiting for scene {sceneIndex} to finish unloading");
                }

                yield return null;
            }

            // A concurrent request does not wait for the other load; it reports false right away,
            // and the scene may not be loaded yet.
            if (_loading.Contains(sceneIndex))
            {
                callback?.Invoke(sceneIndex, false);
                yield break;
            }

            _loading.Add(sceneIndex);

            var index = sceneIndex;
            var scene = SceneManager.GetSceneByBuildIndex(index);

            // An already loaded scene skips the load but still reports true below.
            if (!scene.IsValid() && !scene.isLoaded)
            {
                Debug.Log($"Starting scene load {sceneIndex}: {scene.name}");
                SceneManager.LoadScene(index, LoadSceneMode.Additive);
                Debug.Log($"Finished loading scene {sceneIndex}: {scene.name}");   // This takes several frames it seems...
            }
            else
            {
                Debug.Log($"No need to scene load {sceneIndex}");
            }

            // One frame passes before the _loading mark is cleared; the callback reports true for
            // new loads and for scenes that were already loaded.
            yield return null;
            _loading.Remove(sceneIndex);

            callback?.Invoke(sceneIndex, true);
        }

        /// <summary> Await unloading a scene. Returns if a new unload was done </summary>
        private async Task<bool> UnloadSceneAsync(int sceneIndex)
        {
            var tcs = new TaskCompletionSource<bool>();
            StartCoroutine(UnloadScene(sceneIndex, (s, newLoad) => tcs.SetResult(newLoad)));
            await tcs.Task;
            return tcs.Task.Result;
        }

        /// <summary> Unloads a scene by build index using UnloadSceneAsync. Occurs an extra time when the scene hasn't been loaded yet. Returns whether a new unload was done </summary>
        private IEnumerator UnloadScene(int sceneIndex, System.Action<int, bool> callback = null)
        {
            yield return null;

            // Out-of-range indices, including -1 for an unresolved scene, report false without
            // unloading.
            if (sceneIndex < 0 || sceneIndex > _sceneBuildCount)
            {
                Debug.Log("No such scene to unload ");
                callback?.Invoke(sceneIndex, false);
                yield break;
            }
            while (_loading.Contains(sceneIndex))
            {
                if (Time.frameCount % 100 == 0)
                {
                    Debug.Log($"Waiting for scene {sceneIndex} to finish loading");
                }

                yield return null;
            }

            if (_unloading.Contains(sceneIndex))
            {
                callback?.Invoke(sceneIndex, false);
                yield break;
            }

            _unloading.Add(sceneIndex);
            var sceneToUnload = SceneManager.GetSceneByBuildIndex(sceneIndex);

            if (sceneToUnload.isLoaded && sceneToUnload.IsValid())
            {
                Debug.Log($"Starting scene unload {sceneIndex}: {sceneToUnload.name}");
                // Yielding the AsyncOperation suspends the coroutine until the unload completes.
                yield return SceneManager.UnloadSceneAsync(sceneIndex);
            }

            yield return null;
            _unloading.Remove(sceneIndex);

            callback?.Invoke(sceneIndex, true);
        }

        private async Task EditorSetActiveScene(int sceneIndex)
        {
            var contentScene = SceneManager.GetSceneByBuildIndex(sceneIndex);

            // Polls every 10 ms with Task.Delay until the scene reports loaded.
            while (!contentScene.isLoaded)
            {
                await Task.Delay(10);
            }

            SceneManager.SetActiveScene(contentScene);
            await SwitchToBasicSceneLighting();
        }


        private async Task SwitchToBasicSceneLighting()
        {
            await LightLockWrap(async () =>
            {
                if (!IsSceneLoaded(_basicLightProbesScene))
                {
                    // A fresh load clears the flag, so the probe range is recomputed for the new
                    // probe set.
                    await LoadSceneAsync(_basicLightProbesScene);
                    _basicLightTetrahedralized = false;
                }
                else
                {
                    Debug.Log("BasicLight already loaded");
                    LightingStateHelper.DebugLightProbes();
                }

                // The flag is raised even when the scene was already loaded.
                _userState.BasicLightsActive.Set(true, false);
                
                if (!_basicLightTetrahedralized)
                {
                    Debug.Log("Light TETRAHEDRALIZE");
                    LightProbes.Tetrahedralize();
                    _toLightProbeCount = LightmapSettings.lightProbes.bakedProbes.Length;
                    // Example: 100 baked probes after tetrahedralize give a range from 84 to 100.
                    _fromLightProbeCount = _toLightProbeCount - LightProbesInBasicLightScene;
                    _basicLightTetrahedralized = true;
                }

                // Flattening runs on every switch; only the range calculation is cached.
                LightingStateHelper.Instance.FlattenLightProbesInRange(_fromLightProbeCount, _toLightProbeCount);
                Debug.Log("Loaded basic light probe scene");
            });
        }

        private async Task UnloadBasicSceneLighting()
        {
            await LightLockWrap(async () =>
            {
                // The flag is cleared first, even when the scene is already unloaded.
                _userState.BasicLightsActive.Set(false, false);
                if (!IsSceneLoaded(_basicLightProbesScene))
                {
                    Debug.Log("BasicLight already unloaded");
                    return;
                }

                Debug.Log("LightProbes before unload");
                LightingStateHelper.DebugLightProbes();

                await UnloadSceneAsync(_basicLightProbesScene);
                Debug.Log("Unloaded basic light probe scene");
                LightingStateHelper.DebugLightProbes();

                Debug.Log("Light TETRAHEDRALIZE");
                // Tetrahedralizing again after the unload rebuilds the probe set without the basic
                // scene's probes.
                LightProbes.Tetrahedralize();
                Debug.Log("After Tetrahedralize");
                LightingStateHelper.DebugLightProbes();
            });
        }

        /// <summary>
        /// Exceptions are logged, not rethrown, so callers always complete normally; finally
        /// releases the lock so a failed switch does not block later ones.
        /// </summary>
        private async Task LightLockWrap(System.Func<Task> action)
        {
            await _lightingLock.WaitAsync();

            try
            {
                await action();
            }
            catch (System.Exception e)
            {
                Debug.LogError(e);
            }
            finally
            {
                _lightingLock.Release();
            }
        }
    }
}
