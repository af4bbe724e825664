using System;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Platform;
using Serilog;
using SkiaSharp;
using Pelberia.Editor.Services.Interfaces;

namespace Pelberia.Editor.App.Services;

/// <summary>
/// System information of the Windows layer: the runtime's description of the operating system,
/// the process architecture and the screens of the main window.
/// </summary>
internal class WindowsSystemInfo : ISystemInfo
{
    public string OperatingSystem => RuntimeInformation.OSDescription;

    public RuntimeArchitecture RuntimeArchitecture => RuntimeInformation.ProcessArchitecture switch
    {
        Architecture.Arm64 or Architecture.Arm => RuntimeArchitecture.Arm,
        _ => RuntimeArchitecture.Intel
    };

    /// <summary>
    /// An empty string on Windows (see ISystemInfo).
    /// </summary>
    public string RuntimeArchitectureInformation => "";

    public string MachineId
    {
        get
        {
            // The same user on the same machine always gives the same id.
            var data = System.Text.Encoding.UTF8.GetBytes(Environment.UserName + Environment.MachineName);
            return Convert.ToHexString(System.Security.Cryptography.MD5.HashData(data));
        }
    }

    public string ScreenResolution
    {
        get
        {
            var screen = TryGetPrimaryScreen();
            return screen is null ? "" : $"{screen.Bounds.Width}x{screen.Bounds.Height}";
        }
    }

    public string RenderScale
    {
        get
        {
            var screen = TryGetPrimaryScreen();
            return screen is null ? "" : screen.Scaling.ToString(CultureInfo.InvariantCulture);
        }
    }

    public SKRectI[] AllScreensBounds => global::Avalonia.Application.Current?.MainWindow()?.Screens.All
        .Select(s => new SKRectI(s.Bounds.X, s.Bounds.Y, s.Bounds.Width, s.Bounds.Height)).ToArray() ?? [];

    private static Screen? TryGetPrimaryScreen()
    {
        try
        {
            return global::Avalonia.Application.Current?.MainWindow()?.Screens.Primary;
        }
        catch (Exception e)
        {
            Log.Error(e, "Failed to get primary screen");
            return null;
        }
    }
}
