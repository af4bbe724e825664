/*
 * Publishes platform state at startup and serves platform-dependent paths. Awake sets the static
 * Instance and State, records device and build details as persistent analytics entries, and keeps
 * itself and the listed objects alive across scene loads. It then runs any callbacks queued
 * through RunWhenPlatformReady before Instance existed. The static path helpers pick executable
 * names and folders from the running platform, and GetContentProcessingBinaryPath also reads the
 * configured platform type through Instance.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json.Linq;
using UnityEngine;
using BelvoTo.CSharpUtil.BuildInfo;
using BelvoTo.InternalBackend.Analytics;
using Synergy.SynergyAppState;
using Synergy.StateManager;
using BelvoTo.UnityUtil;


namespace Pelberia.Common.Setup
{
    /// <summary>
    /// Serves all hard coded, platform specific tweaks needed for the initial setup phase.
    /// Put this on a gameobject in your scene which less likely will at any time get destroyed.
    /// </summary>
    public class PlatformSpecificSetup : MonoBehaviour
    {
        public static PlatformSpecificSetup Instance { get; private set; }

        public static PlatformState State { get; private set; }

        /// <summary>
        /// Runs the callback at once when Instance is set; otherwise it is queued and run from
        /// Awake.
        /// </summary>
        public static void RunWhenPlatformReady(Action<PlatformSpecificSetup> callback)
        {
            if (Instance != null)
            {
                callback(Instance);
            }
            else
            {
                _runWhenReadyCallbacks += callback;
            }
        }

        [Header("Platform")]
        [SerializeField] private PlatformState.Type _platform;

        [SerializeField] private PlatformState.SubState _initialPlatformSubState;

        [Header("Editor Debugging")]
        [SerializeField] private bool _simulateIphoneInEditor;
        [SerializeField] private bool _togglePlatformsubstate = false;

        [Header("Other Settings")]
        public InSessionMenuSetup InSessionMenu;
        public List<GameObject> ObjectsToKeepAfterLoad = new List<GameObject>();

        [SerializeField] public bool AllowLocalAvatarHands = true;
        [SerializeField] public bool EquipmentVisibleOnSelf = false;
        [SerializeField] public GameObject ModelLayerUiPrefab = null;

        public PlatformState.Type PlatformType
        {
            get
            {
                // NotSet only logs a warning; the value is still returned.
                if (_platform == PlatformState.Type.NotSet)
                {
                    Debug.LogWarning("Platform is set to unknown, please assign correct value on the exposed platform variable", this);
                }
                return _platform;
            }
        }

        private void Awake()
        {
            // Each run starts with this debug toggle cleared.
            _togglePlatformsubstate = false;
            Instance = this;
            Debug.Log("PlatformSpecificSetup Awake");
            State = new PlatformState(_platform, _initialPlatformSubState, _simulateIphoneInEditor);
            State.IsEditor.Set(Application.isEditor);
            State.Publish();
            
            BaseAnalyticsEvent.AddPersistentEntry("Platform", _platform.ToString().ToLower());
            BaseAnalyticsEvent.AddPersistentEntry("OS Version", SystemInfo.operatingSystem);
            BaseAnalyticsEvent.AddPersistentEntry("Device Model", SystemInfo.deviceModel);
            BaseAnalyticsEvent.AddPersistentEntry("Device Architecture", BelvoTo.UnityUtil.Platform.GetDeviceArchitecture().ToString());
            if (!string.IsNullOrEmpty(BuildConstants.GitHashProject))
            {
                BaseAnalyticsEvent.AddPersistentEntry("GitHash", BuildConstants.GitHashProject);
            }

            DontDestroyOnLoad(gameObject);

            // Null entries are skipped here.
            foreach (GameObject go in ObjectsToKeepAfterLoad)
            {
                if (go != null)
                {
                    DontDestroyOnLoad(go);
                }
            }

            if (_runWhenReadyCallbacks != null)
            {
                _runWhenReadyCallbacks(this);
                // Cleared after running so each queued callback runs once; later calls take the
                // Instance branch instead.
                _runWhenReadyCallbacks = null;
            }

            AddPackageInfoToAnalytics();
        }

        private static event Action<PlatformSpecificSetup> _runWhenReadyCallbacks;

        private void AddPackageInfoToAnalytics()
        {
            // A missing or malformed packageinfo.json, or one without packageMethod, adds no
            // entry, because any exception is ignored.
            try
            {
                var packageInfo = JObject.Parse(File.ReadAllText(Path.Combine(Application.streamingAssetsPath, "packageinfo.json")));
                var packageMethod = packageInfo.SelectToken("$.packageMethod")?.Value<string>();
                if(!string.IsNullOrEmpty(packageMethod))
                {
                    BaseAnalyticsEvent.AddPersistentEntry("PackageInfo", packageMethod);
                }
            }
            catch( Exception)
            { }
        }

        public GameObject PlatformVersionOfModelLayerUi()
        {
            return ModelLayerUiPrefab;
        }

        public T GetSetupObjectWithComponent<T>() where T : Component
        {
            // Scans ObjectsToKeepAfterLoad in order and returns the first matching component, or
            // null when none has one.
            T result = default(T);
            foreach (var go in ObjectsToKeepAfterLoad)
            {
                if (go == null)
                {
                    continue;
                }
                result = go.GetComponent<T>();
                if (result != null)
                {
                    break;
                }
            }

            return result;
        }

        public static string GetContentProcessingBinaryPath(string executable)
        {
            // Instance is read before the editor check, so Awake must have run even for editor
            // paths. Mac builds look under dataPath/MacOS/Resources and other builds under
            // streaming assets.
            string buildFolder = Instance.PlatformType == PlatformState.Type.Mac ? Path.Combine(Application.dataPath, "MacOS", "Resources") : Application.streamingAssetsPath;
            if (Application.isEditor)
            {
                // Example: executable toolname in the Windows editor gives the Bin folder, then
                // PC, then toolname.exe.
                return Path.Combine("Assets/Modules/ContentProcessingModule/ContentProcessingModule/Bin", GetPlatformSpecificDirectory(), GetPlatformSpecificExecutable(executable));
            }
            return Path.Combine(buildFolder, GetPlatformSpecificExecutable(executable));
        }

        public static string GetPlatformSpecificDirectory()
        {
            // Only the macOS editor maps to Mac; every other platform, macOS players included,
            // gets PC.
            if (Application.platform != RuntimePlatform.OSXEditor)
            {
                return "PC";
            }
            return "Mac";
        }

        public static string GetPlatformSpecificExecutable(string executable)
        {
            // Only the macOS editor and player keep the bare name; all other platforms get .exe
            // appended.
            switch (Application.platform)
            {
                case RuntimePlatform.OSXEditor:
                case RuntimePlatform.OSXPlayer:
                    return executable;
            }
            return executable + ".exe";
        }

        public static string GetPlatformPathFromEditor(string platformName)
        {
            string dataPath = Application.dataPath;
            // Cuts the data path at its last Assets segment, so /work/proj/Assets gives
            // /work/proj/PlatformFiles/name; if Assets is absent, LastIndexOf returns -1 and
            // Remove throws.
            return Path.Combine(dataPath.Remove(dataPath.LastIndexOf("Assets", StringComparison.Ordinal)), "PlatformFiles", platformName);
        }
    }
}
