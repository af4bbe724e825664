/*
 * Declares the thumbnail button flags and a managed import of the Windows ITaskbarList3 COM
 * interface. The runtime calls each method through the vtable slot given by its place in the
 * declaration, so members must not be reordered, removed or have others put between them. The
 * methods return void and keep the default signature handling, so a failing HRESULT comes back as
 * an exception rather than as a return value. HrInit must be called once before any other method.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelberia.Editor.Avalonia.Win.Native;

/// <summary>
/// Flags of a thumbnail toolbar button (THBF_*).
/// </summary>
[Flags]
public enum THUMBBUTTONFLAGS
{
    /// <summary>
    /// Zero sets no bit, so it means only that no other flag is set; the others combine by OR, for
    /// example THBF_DISABLED | THBF_HIDDEN is 0x9.
    /// </summary>
    THBF_ENABLED = 0,
    THBF_DISABLED = 0x1,
    THBF_DISMISSONCLICK = 0x2,
    THBF_NOBACKGROUND = 0x4,
    THBF_HIDDEN = 0x8,
    THBF_NONINTERACTIVE = 0x10
}

/// <summary>
/// The Windows taskbar button interface (shobjidl.h); the methods keep the native vtable order of
/// ITaskbarList, ITaskbarList2 and ITaskbarList3.
/// </summary>
[ComImport]
[Guid("ea1afb91-9e28-4b86-90e9-9e9f8a5eefaf")]
[InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
public interface ITaskbarList3
{
    // ITaskbarList
    void HrInit();
    void AddTab(IntPtr hwnd);
    void DeleteTab(IntPtr hwnd);
    void ActivateTab(IntPtr hwnd);
    void SetActiveAlt(IntPtr hwnd);

    // ITaskbarList2
    void MarkFullscreenWindow(IntPtr hwnd, [MarshalAs(UnmanagedType.Bool)] bool fFullscreen);

    // ITaskbarList3
    void SetProgressValue(IntPtr hwnd, ulong ullCompleted, ulong ullTotal);
    void SetProgressState(IntPtr hwnd, TBPFLAG tbpFlags);
    void RegisterTab(IntPtr hwndTab, IntPtr hwndMDI);
    void UnregisterTab(IntPtr hwndTab);
    void SetTabOrder(IntPtr hwndTab, IntPtr hwndInsertBefore);
    void SetTabActive(IntPtr hwndTab, IntPtr hwndMDI, uint dwReserved);
    void ThumbBarAddButtons(IntPtr hwnd, uint cButtons, [MarshalAs(UnmanagedType.LPArray)] THUMBBUTTON[] pButtons);
    void ThumbBarUpdateButtons(IntPtr hwnd, uint cButtons, [MarshalAs(UnmanagedType.LPArray)] THUMBBUTTON[] pButtons);
    void ThumbBarSetImageList(IntPtr hwnd, IntPtr himl);
    void SetOverlayIcon(IntPtr hwnd, IntPtr hIcon, [MarshalAs(UnmanagedType.LPWStr)] string? pszDescription);
    void SetThumbnailTooltip(IntPtr hwnd, [MarshalAs(UnmanagedType.LPWStr)] string pszTip);
    void SetThumbnailClip(IntPtr hwnd, ref RECT prcClip);
}
