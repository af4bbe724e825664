using System;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Rendering;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// The scene lighting's light probes: the basic lighting scene's probes are flattened (kept
    /// to their even part) so the reception lighting has no direction, and the scene manager's
    /// functions that load and unload the basic lighting are kept for the content spaces to call.
    /// </summary>
    public class LightingStateHelper
    {
        public static LightingStateHelper Instance { get; } = new LightingStateHelper();

        private static Func<Task> _loadBasicLighting;
        private static Func<Task> _unloadBasicLighting;
        private static Func<bool> _needsCombinedLighting;

        public static void RecordLoaderAndUnloaderFunctions(Func<Task> loadBasicLighting, Func<Task> unloadBasicLighting, Func<bool> needsCombinedLighting)
        {
            _loadBasicLighting = loadBasicLighting;
            _unloadBasicLighting = unloadBasicLighting;
            _needsCombinedLighting = needsCombinedLighting;
        }

        public static void DebugLightProbes()
        {
            var probes = LightmapSettings.lightProbes;
            Debug.Log($"[LightingStateHelper] {(probes == null ? 0 : probes.count)} light probes");
        }

        /// <summary>
        /// Keeps only the first (constant) coefficient of each probe from index from up to to.
        /// </summary>
        public void FlattenLightProbesInRange(int from, int to)
        {
            var lightProbes = LightmapSettings.lightProbes;
            if (lightProbes == null)
            {
                return;
            }
            var probes = lightProbes.bakedProbes;
            for (int i = Math.Max(0, from); i < Math.Min(to, probes.Length); i++)
            {
                var flat = new SphericalHarmonicsL2();
                for (int rgb = 0; rgb < 3; rgb++)
                {
                    flat[rgb, 0] = probes[i][rgb, 0];
                }
                probes[i] = flat;
            }
            lightProbes.bakedProbes = probes;
        }
    }
}
