using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Platform;
using Avalonia.Threading;
using Pelberia.Common;

namespace Pelberia.Controls
{
    public static class PopupHack
    {
        [Obsolete("Use WindowHack.InitInvalidateWindowWhenSizeChangedHack")]
        
        public static void InitInvalidatePopupRootWhenVisibleHack() => WindowHack.InitInvalidateWindowWhenSizeChangedHack();

        /// <summary>
        /// On macOS, hides tooltip popups whenever a window is minimised or loses focus; other
        /// systems get the builder back unchanged.
        /// </summary>
        public static T FixHangingTooltipPopupsMacOs<T>(this T builder)
            where T: AppBuilderBase<T>, new()
        {
            var runtime = builder.RuntimePlatform.GetRuntimeInfo();
            if(runtime.OperatingSystem != OperatingSystemType.OSX)
                return builder;
            
            Window.WindowStateProperty.Changed.AddClassHandler<Window>(((w, _) =>
            {
                if (w.WindowState == WindowState.Minimized)
                {
                    // The handlers are registered class-wide for every window, once per call of
                    // this method.
                    HidePopups<T>(w);
                }
            }));

            WindowBase.IsActiveProperty.Changed.AddClassHandler<WindowBase>(((w, _) =>
            {
                if (!w.IsActive)
                {
                    HidePopups<T>(w);
                }
            }));
            return builder;
        }

        /// <summary>
        /// Sends a synthetic pointer leave-window event at (-1, -1) into the top level's input so
        /// hover popups close.
        /// </summary>
        internal static void HidePopups<T>(TopLevel? topLevel) where T: AppBuilderBase<T>, new()
        {
            if(topLevel == null)
                return;

            var eventArgs = new RawPointerEventArgs(
                topLevel.PlatformImpl.MouseDevice,
                (ulong)Environment.TickCount,
                topLevel,
                RawPointerEventType.LeaveWindow,
                new Point(-1, -1),
                RawInputModifiers.None);
            
            topLevel.PlatformImpl.Input.Invoke(eventArgs);
        }
    }
}
