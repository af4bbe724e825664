/*
 * Flips the pitch view between the pitcher's and the batter's perspective.
 */
using System;

namespace Pelberia.Baseball.Core.ViewModels;

internal static class PitchViewPointExtensions
{
    /// <summary>
    /// Any value other than the two throws.
    /// </summary>
    internal static PitchViewPoint Toggle(this PitchViewPoint value) => value switch
    {
        PitchViewPoint.Pitcher => PitchViewPoint.Batter,
        PitchViewPoint.Batter => PitchViewPoint.Pitcher,
        _ => throw new InvalidOperationException()
    };
}
