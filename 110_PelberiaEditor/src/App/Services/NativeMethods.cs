using System;
using System.Runtime.InteropServices;

namespace Pelberia.Editor.App.Services;

/// <summary>
/// The user32 calls of the Windows layer.
/// </summary>
internal static class NativeMethods
{
    [DllImport("user32.dll")]
    [return: MarshalAs(UnmanagedType.Bool)]
    internal static extern bool SetForegroundWindow(IntPtr hWnd);
}
