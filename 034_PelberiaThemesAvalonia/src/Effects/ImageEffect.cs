/*
 * Image effects are bit flags and can be combined, so Desaturation | Blur is 3.
 */
using System;

namespace Pelberia.Themes.Avalonia.Effects
{
    [Flags]
    public enum ImageEffect
    {
        None = 0,
        Desaturation = 1,
        Blur = 2,
        SaturationFade = 4
    }
}
