using System;

namespace Synergy.SynergyAppState
{
    /// <summary>
    /// A space's environment audio: its volume, whether it is muted, and how far sound carries.
    /// </summary>
    [Serializable]
    public class EnvironmentSettings
    {
        public bool EnvironmentAudioMuted;
        public float EnvironmentAudioVolume = 1f;
        public bool SpatialFalloffEnabled = true;
        public float SpatialFalloffDistance = 10f;

        public EnvironmentSettings()
        {
        }

        public EnvironmentSettings(EnvironmentSettings other)
        {
            EnvironmentAudioMuted = other.EnvironmentAudioMuted;
            EnvironmentAudioVolume = other.EnvironmentAudioVolume;
            SpatialFalloffEnabled = other.SpatialFalloffEnabled;
            SpatialFalloffDistance = other.SpatialFalloffDistance;
        }

        /// <summary>
        /// A fresh copy of the settings a space starts with.
        /// </summary>
        public static EnvironmentSettings DefaultEnvironmentSettings => new EnvironmentSettings();
    }
}
