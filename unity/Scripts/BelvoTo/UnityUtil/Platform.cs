using System.Runtime.InteropServices;

namespace BelvoTo.UnityUtil
{
    public static class Platform
    {
        /// <summary>The processor architecture the app runs on (x64, Arm64…).</summary>
        public static Architecture GetDeviceArchitecture() => RuntimeInformation.ProcessArchitecture;
    }
}
