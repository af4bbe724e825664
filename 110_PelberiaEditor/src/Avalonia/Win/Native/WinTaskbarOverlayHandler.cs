/*
 * Wraps the taskbar COM object to set or clear a window's overlay icon and progress. Each call
 * does nothing below OS version 6.1, and the COM object is created lazily on first use. All calls
 * run under one shared lock, and the object is released on Dispose or finalization.
 */
using System;

namespace Pelberia.Editor.Avalonia.Win.Native;

public class WinTaskbarOverlayHandler : IDisposable
{

    private readonly Lazy<ITaskbarList3> _taskbarList = new(() => ClsidCreator.CoCreateInstance<ITaskbarList3>(ClsidCreator.TaskbarList));
    /// <summary>
    /// Static, so calls through different handler instances are serialized too.
    /// </summary>
    private static readonly object _lock = new object();

    private static bool IsSupported()
    {
        return Environment.OSVersion.Version >= new Version(6, 1);
    }

    public void SetOverlayIcon(nint windowHandle, nint hBitmap)
    {
        if (!IsSupported())
        {
            return;
        }

        lock (_lock)
        {
            _taskbarList.Value.SetOverlayIcon(windowHandle, hBitmap, null);
        }
    }

    public void SetProgress(nint windowHandle, double progressValue, bool showProgress, bool isIndeterminate)
    {
        if (!IsSupported())
        {
            return;
        }

        lock (_lock)
        {
            if (showProgress)
            {
                if (isIndeterminate)
                {
                    _taskbarList.Value.SetProgressState(windowHandle, TBPFLAG.TBPF_INDETERMINATE);
                    return;
                }

                _taskbarList.Value.SetProgressState(windowHandle, TBPFLAG.TBPF_NORMAL);
                // progressValue is taken as a fraction: 0.42 becomes 42 of 100.
                _taskbarList.Value.SetProgressValue(windowHandle, (ulong) (progressValue * 100), 100);
                return;
            }

            // With showProgress false, any progress is cleared and the other arguments are
            // ignored.
            _taskbarList.Value.SetProgressState(windowHandle, TBPFLAG.TBPF_NOPROGRESS);
        }
    }

    public void RemoveOverlayIcon(nint windowHandle)
    {
        if (!IsSupported())
        {
            return;
        }

        lock (_lock)
        {
            _taskbarList.Value.SetOverlayIcon(windowHandle, IntPtr.Zero, null);
        }
    }

    void ReleaseUnmanagedResources()
    {
        lock (_lock)
        {
            // Skipping here avoids creating the COM object only to release it.
            if (!_taskbarList.IsValueCreated)
            {
                return;
            }

            System.Runtime.InteropServices.Marshal.ReleaseComObject(_taskbarList.Value);
        }
    }

    public void Dispose()
    {
        ReleaseUnmanagedResources();
        GC.SuppressFinalize(this);
    }

    ~WinTaskbarOverlayHandler()
    {
        ReleaseUnmanagedResources();
    }
}
