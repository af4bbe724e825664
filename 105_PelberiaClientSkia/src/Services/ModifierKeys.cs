/*
 * Byte-sized flags enum of keyboard modifiers. Each single key owns one bit, and every combined
 * member is a bitwise OR of those bits.
 */
using System;
using SkiaSharp;

namespace Pelberia.Client.Skia.Services;

[Flags]
public enum ModifierKeys : byte
{
    None = 0,
    Alt = 1,
    Ctrl = 2,
    Shift = 4,
    Cmd = 8,
    CtrlAlt = Ctrl | Alt,
    CtrlAltCmd = Ctrl | Alt | Cmd,
    CtrlAltShift = Ctrl | Alt | Shift,
    CtrlCmd = Ctrl | Cmd,
    CtrlShift = Ctrl | Shift,
    AltCmd = Alt | Cmd,
    AltShift = Alt | Shift,
    AltShiftCmd = Alt | Shift | Cmd,
    CmdShift = Cmd | Shift,
}
