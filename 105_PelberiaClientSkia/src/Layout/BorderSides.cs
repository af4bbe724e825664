/*
 * Border sides as flags, each on its own bit; All combines the four sides.
 */
using System;

namespace Pelberia.Client.Skia.Layout;

[Flags]
public enum BorderSides
{
    None = 0,
    Left = 1 << 0,
    Right = 1 << 1,
    Top = 1 << 2,
    Bottom = 1 << 3,

    All = Left | Right | Top | Bottom
}
