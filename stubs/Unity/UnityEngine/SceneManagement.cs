// Stand-in for UnityEngine.SceneManagement: scenes loaded by name, path or build index (PlayerLoop.BuildScenes).
// Scenes are not written out, so a loaded scene starts empty; loading a single scene destroys the objects of the
// others (all but DontDestroyOnLoad's).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Scenes are records in a table keyed by an integer handle, which the Scene struct reads back
    /// through SceneManager.Get, so a Scene with no record, such as the default handle 0, is
    /// invalid.
    /// </summary>
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        private readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle => m_Handle;
        private SceneManager.SceneData Data => SceneManager.Get(m_Handle);
        public bool IsValid() => Data != null;
        public string name => Data?.Name;
        public string path => Data?.Path;
        public int buildIndex => Data?.BuildIndex ?? -1;
        public bool isLoaded => Data?.Loaded ?? false;
        public GameObject[] GetRootGameObjects() { var self = this; return GameObject.AllGameObjects().Where(g => g.transform.parent == null && g.scene == self).ToArray(); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object obj) => obj is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal sealed class SceneData { public string Name, Path; public int BuildIndex; public bool Loaded; }

        private static readonly Dictionary<int, SceneData> s_Scenes = new Dictionary<int, SceneData>();
        private static readonly List<int> s_Loaded = new List<int>();
        private static int s_NextHandle;
        private static int s_Active;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static SceneData Get(int handle) { lock (s_Scenes) return s_Scenes.TryGetValue(handle, out var d) ? d : null; }

        internal static Scene DontDestroyOnLoadScene { get; } = Create("DontDestroyOnLoad", "", -1, false);

        private static Scene Create(string name, string path, int buildIndex, bool listed)
        {
            lock (s_Scenes)
            {
                var handle = ++s_NextHandle;
                s_Scenes[handle] = new SceneData { Name = name, Path = path, BuildIndex = buildIndex, Loaded = true };
                if (listed) s_Loaded.Add(handle);
                return new Scene(handle);
            }
        }


        public static int sceneCountInBuildSettings => PlayerLoop.BuildScenes.Count;

        public static Scene GetActiveScene()
        {
            lock (s_Scenes)
            {
                if (s_Active == 0) s_Active = Create(PlayerLoop.BuildScenes.Count > 0 ? NameOf(PlayerLoop.BuildScenes[0]) : "SampleScene", PlayerLoop.BuildScenes.FirstOrDefault() ?? "", PlayerLoop.BuildScenes.Count > 0 ? 0 : -1, true).handle;
                return new Scene(s_Active);
            }
        }

        /// <summary>
        /// Unity raises activeSceneChanged when the active scene changes; this stub raises no
        /// event.
        /// </summary>
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded) return false;
            var previous = GetActiveScene();
            s_Active = scene.handle;
            return true;
        }

        private static IEnumerable<Scene> Loaded() { GetActiveScene(); lock (s_Scenes) return s_Loaded.Select(h => new Scene(h)).ToArray(); }
        public static Scene GetSceneByName(string name) => Loaded().FirstOrDefault(s => s.name == name || s.path == name);
        public static Scene GetSceneByPath(string path) => Loaded().FirstOrDefault(s => s.path == path);
        public static Scene GetSceneByBuildIndex(int buildIndex) => Loaded().FirstOrDefault(s => s.buildIndex == buildIndex);

        private static string NameOf(string path) => Path.GetFileNameWithoutExtension(path);

        /// <summary>
        /// Unity defers LoadScene to the next frame and logs an error for a name or index that is
        /// not in the build settings; this stub loads at once and creates a scene even for an
        /// unknown name or index.
        /// </summary>
        private static Scene Load(string sceneName, int buildIndex, LoadSceneMode mode)
        {
            var builds = PlayerLoop.BuildScenes;
            if (sceneName != null) buildIndex = builds.FindIndex(p => p == sceneName || NameOf(p) == sceneName);
            var path = buildIndex >= 0 && buildIndex < builds.Count ? builds[buildIndex] : sceneName ?? "";
            if (mode == LoadSceneMode.Single)
                foreach (var old in Loaded()) Unload(old);
            var scene = Create(sceneName != null && buildIndex < 0 ? sceneName : NameOf(path), path, buildIndex, true);
            if (mode == LoadSceneMode.Single) { s_Active = scene.handle; Time.LevelLoaded(); }
            sceneLoaded?.Invoke(scene, mode);
            return scene;
        }

        /// <summary>
        /// Unity refuses to unload the last loaded scene and raises sceneUnloaded; this stub does
        /// neither.
        /// </summary>
        private static void Unload(Scene scene)
        {
            foreach (var root in scene.GetRootGameObjects()) Object.DestroyImmediate(root);
            lock (s_Scenes) { s_Loaded.Remove(scene.handle); s_Scenes[scene.handle].Loaded = false; }
            if (s_Active == scene.handle) s_Active = s_Loaded.FirstOrDefault();
        }

        public static void LoadScene(string sceneName) => Load(sceneName, -1, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode) => Load(sceneName, -1, mode);
        public static void LoadScene(int sceneBuildIndex) => Load(null, sceneBuildIndex, LoadSceneMode.Single);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode) => Load(null, sceneBuildIndex, mode);

        // Asynchronous loads and unloads happen at the start of the next frame.
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Later(() => Load(sceneName, -1, mode));
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Later(() => Load(null, sceneBuildIndex, mode));
        public static AsyncOperation UnloadSceneAsync(Scene scene) => scene.isLoaded ? Later(() => Unload(scene)) : null;
        public static AsyncOperation UnloadSceneAsync(string sceneName) => UnloadSceneAsync(GetSceneByName(sceneName));
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) => UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex));

        private static AsyncOperation Later(Action action)
        {
            var op = new AsyncOperation();
            PlayerLoop.OnNextFrame(() => { action(); op.Complete(); });
            return op;
        }

    }

    public static class SceneUtility
    {
        public static string GetScenePathByBuildIndex(int buildIndex) => buildIndex >= 0 && buildIndex < PlayerLoop.BuildScenes.Count ? PlayerLoop.BuildScenes[buildIndex] : "";
        public static int GetBuildIndexByScenePath(string scenePath) => PlayerLoop.BuildScenes.IndexOf(scenePath);
    }
}
