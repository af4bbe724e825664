/*
 * Windows taskbar interop types: progress states as bit values, the thumbnail toolbar button
 * record with its inline Unicode tooltip, the mask of its valid fields, and a four-int rectangle.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelberia.Editor.Avalonia.Win.Native;

public enum TBPFLAG
{
    TBPF_NOPROGRESS = 0,
    TBPF_INDETERMINATE = 0x1,
    TBPF_NORMAL = 0x2,
    TBPF_ERROR = 0x4,
    TBPF_PAUSED = 0x8
}

[StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 8)]
public struct THUMBBUTTON
{
    public THUMBBUTTONMASK dwMask;
    public uint iId;
    public uint iBitmap;
    public IntPtr hIcon;

    [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 259)]
    public string szTip;

    public THUMBBUTTONFLAGS dwFlags;
}

public enum THUMBBUTTONMASK
{
    THB_BITMAP = 0x1,
    THB_ICON = 0x2,
    THB_TOOLTIP = 0x4,
    THB_FLAGS = 0x8
}

public struct RECT
{
    private int left, top, right, bottom;
}
