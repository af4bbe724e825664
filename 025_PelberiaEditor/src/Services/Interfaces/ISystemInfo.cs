using System;

namespace Pelberia.Editor.Services.Interfaces
{
    /// <summary>
    /// Architecture of the running process as reported by ISystemInfo; None when it is neither
    /// Intel nor Arm.
    /// </summary>
    public enum RuntimeArchitecture
    {
        /// <summary>
        /// Fallback value when the architecture cannot be classified.
        /// </summary>
        None,
        Intel,
        Arm,
    }

    /// <summary>
    /// Provides information about the system environment and screen bounds.
    /// </summary>
    public interface ISystemInfo
    {
        /// <summary>
        /// Gets the operating system and version, e.g., macOS 26.0.1
        /// </summary>
        string OperatingSystem { get; }

        /// <summary>
        /// Gets the CPU architecture of the current running process.
        /// </summary>
        RuntimeArchitecture RuntimeArchitecture { get; }

        /// <summary>
        /// Gets the operating system arch,e.g., Intel,Arm
        /// </summary>
        string RuntimeArchitectureInformation { get; }

        /// <summary>
        /// Gets the primary display screen resolution for the current monitor only.
        /// </summary>
        string ScreenResolution { get; }

        /// <summary>
        /// Gets the physical rendering scale factor between logical and physical pixels on the current monitor.
        /// </summary>
        string RenderScale { get; }

        /// <summary>
        /// Gets a unique identifier for the machine.
        /// </summary>
        string MachineId { get; }

        /// <summary>
        /// Bounds of every screen of the current configuration in virtual desktop coordinates.
        /// </summary>
        SkiaSharp.SKRectI[] AllScreensBounds { get; }
    }        
}
