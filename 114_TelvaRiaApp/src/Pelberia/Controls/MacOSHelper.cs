using System.Runtime.InteropServices;

namespace Pelberia.Controls;

/// <summary>
/// Facts about the Mac the program runs on.
/// </summary>
public static class MacOSHelper
{
    /// <summary>
    /// True on a Mac with Apple silicon (M1 and later), where the OS reports an Arm64 machine even
    /// to a process run under translation.
    /// </summary>
    public static bool IsAppleM1Processor() =>
        RuntimeInformation.IsOSPlatform(OSPlatform.OSX) &&
        RuntimeInformation.OSArchitecture == Architecture.Arm64;
}
