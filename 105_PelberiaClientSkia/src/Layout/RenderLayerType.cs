/*
 * Render layers as bit flags, so one value can combine several layers.
 */
using System;

namespace Pelberia.Client.Skia.Layout;

[Flags]
public enum RenderLayerType
{
    Background = 1,
    Foreground = 2,
    Popup = 4,
}
