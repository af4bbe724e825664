/*
 * Mirrors the Win32 COPYDATASTRUCT; sequential layout keeps the fields in native order.
 */
using System;
using System.Runtime.InteropServices;

namespace Pelberia.Editor.App.Services
{
    [StructLayout(LayoutKind.Sequential)]
    internal struct COPYDATASTRUCT
    {
        public IntPtr dwData;
        public int cbData;
        public IntPtr lpData;
    }
}
