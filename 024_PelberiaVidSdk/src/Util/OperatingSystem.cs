/*
 * Maps the running platform to the model enum, to a runtime folder name and to an executable
 * extension. Get throws PlatformNotSupportedException on any platform other than Windows, Mac or
 * Linux, and BinaryExtension calls Get, so it throws there too. RuntimeName instead falls back to
 * "win".
 */
using Pelberia.Vid.Sdk.Model.System;
using System.Runtime.InteropServices;
using System;
using SystemOperatingSystem = Pelberia.Vid.Sdk.Model.System.OperatingSystem;

namespace Pelberia.Vid.Sdk.Util
{
    public class OperatingSystem
    {
        public static SystemOperatingSystem Get() =>
            RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? SystemOperatingSystem.Windows
                : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? SystemOperatingSystem.Mac
                    : RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? SystemOperatingSystem.Linux
                        : throw new PlatformNotSupportedException("No appsettings.<platform>.json override")
            ; 
        /// <summary>
        /// Yields the folder names used under runtimes; the invoker further splits linux by
        /// architecture.
        /// </summary>
        public static string RuntimeName => RuntimeInformation.IsOSPlatform(OSPlatform.Linux) ? "linux"
            : RuntimeInformation.IsOSPlatform(OSPlatform.OSX) ? "osx"
            : "win"
            ;
        public static bool IsWindows => Get() == SystemOperatingSystem.Windows;
        /// <summary>
        /// E.g. Windows gives ".exe", Mac ".tsk" and Linux an empty suffix.
        /// </summary>
        public static string BinaryExtension() => Get() switch
        {
            SystemOperatingSystem.Mac => ".tsk",
            SystemOperatingSystem.Linux => "",
            SystemOperatingSystem.Windows => ".exe",
            _ => "",
        };
    }
}
