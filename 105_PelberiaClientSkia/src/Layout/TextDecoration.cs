/*
 * Text styles as bit flags, so bold, italic and underline can be combined.
 */
using System;

namespace Pelberia.Client.Skia.Layout;

[Flags]
public enum TextDecoration
{
    None = 0,
    Bold = 1 << 0,
    Italic = 1 << 1,
    Underlined = 1 << 2
}
