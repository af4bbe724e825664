/*
 * Keeps an obsolete InitHack whose body is empty, so calling it has no effect. The attribute only
 * warns callers at compile time.
 */
using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace Pelberia.Controls
{
    public static class ScrollBarScrollingPageByClickHack
    {
        [Obsolete("Not Needed with avalonia 0.6+ remove usage")]
        public static void InitHack()
        {
            
        }
    }
}
