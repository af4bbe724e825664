/*
 * On macOS, registers global class handlers that close every open tooltip inside a window when the
 * window is minimized or stops being active. The obsolete popup-root entry point only forwards to
 * WindowHack.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Platform;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Pelberia.Common;

namespace Pelberia.Controls
{
    public static class PopupHack
    {
        [Obsolete("Use WindowHack.InitInvalidateWindowWhenSizeChangedHack")]
        
        public static void InitInvalidatePopupRootWhenVisibleHack() => WindowHack.InitInvalidateWindowWhenSizeChangedHack();

        /// <summary>
        /// The handlers attach to static property-changed streams and their subscriptions are
        /// discarded, so they apply to every window for the rest of the process. Calling this twice
        /// registers them twice. The builder is returned unchanged.
        /// </summary>
        public static AppBuilder FixHangingTooltipPopupsMacOs(this AppBuilder builder)
        {
            if(!OperatingSystem.IsMacOS())
                return builder;
            
            Window.WindowStateProperty.Changed.AddClassHandler<Window>(((w, _) =>
            {
                if (w.WindowState == WindowState.Minimized)
                {
                    HidePopups(w);
                }
            }));

            WindowBase.IsActiveProperty.Changed.AddClassHandler<WindowBase>(((w, _) =>
            {
                if (!w.IsActive)
                {
                    HidePopups(w);
                }
            }));
            return builder;
        }

        /// <summary>
        /// Closes the open tooltips of the top level's controls, as a pointer leaving the window
        /// would.
        /// </summary>
        internal static void HidePopups(TopLevel? topLevel)
        {
            if(topLevel == null)
                return;

            // Only controls in this top level's visual tree are checked; tooltips that are already
            // closed are left alone.
            foreach (var control in topLevel.GetVisualDescendants().OfType<Control>())
            {
                if (ToolTip.GetIsOpen(control))
                    ToolTip.SetIsOpen(control, false);
            }
        }
    }
}
