/*
 * Obsolete InitHack with an empty body; calling it does nothing.
 */
using System;
using Avalonia.Controls;
using Avalonia.Controls.Presenters;

namespace Pelberia.Controls
{
    public static class ScrollHack
    {
        [Obsolete("Not needed remove usage")]
        public static void InitHack()
        {
            
        }
    }
}
