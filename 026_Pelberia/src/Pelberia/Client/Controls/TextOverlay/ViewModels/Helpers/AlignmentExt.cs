/*
 * Converts alignment values between the overlay's HorizontalAlignments and VerticalAlignments
 * enums and the engine's SKTextAlign and VerticalAlignment, with an extension method for each
 * direction. The two directions are not symmetric. The overlay enums have a None value that maps
 * to a fallback the caller supplies, while the engine values map back only to Left, Right, Center,
 * Top or Bottom. So None does not survive a round trip: None with a Center fallback becomes
 * SKTextAlign.Center, and that comes back as HorizontalAlignments.Center.
 */
using System;

using SkiaSharp;

using Pelberia.Client.Controls.TextOverlay.Legacy.GraphicLayer;
using Pelberia.Client.Skia.Layout;

namespace Pelberia.Client.Controls.TextOverlay.ViewModels.Helpers
{
    public static class AlignmentExt
    {
        /// <summary>
        /// None has no engine counterpart, so the caller's fallback is returned; any unlisted
        /// value throws ArgumentOutOfRangeException.
        /// </summary>
        public static SKTextAlign ToSkiaTextAlign(this HorizontalAlignments a, SKTextAlign defaultValue)
            => a switch
            {
                HorizontalAlignments.None => defaultValue,
                HorizontalAlignments.Left => SKTextAlign.Left,
                HorizontalAlignments.Right => SKTextAlign.Right,
                HorizontalAlignments.Center => SKTextAlign.Center,
                _ => throw new ArgumentOutOfRangeException(nameof(a), a, null)
            };

        /// <summary>
        /// This is the reverse of ToSkiaTextAlign and never returns None. Any SKTextAlign value
        /// other than Left, Right or Center throws ArgumentOutOfRangeException.
        /// </summary>
        public static HorizontalAlignments ToHorizontalAlignments(this SKTextAlign a)
            => a switch
            {
                SKTextAlign.Left => HorizontalAlignments.Left,
                SKTextAlign.Right => HorizontalAlignments.Right,
                SKTextAlign.Center => HorizontalAlignments.Center,
                _ => throw new ArgumentOutOfRangeException(nameof(a), a, null)
            };

        /// <summary>
        /// None has no engine counterpart, so the caller's fallback is returned.
        /// </summary>
        public static VerticalAlignment ToSkiaVerticalAlignment(this VerticalAlignments a, VerticalAlignment defaultValue)
            => a switch
            {
                VerticalAlignments.None => defaultValue,
                VerticalAlignments.Top => VerticalAlignment.Top,
                VerticalAlignments.Bottom => VerticalAlignment.Bottom,
                VerticalAlignments.Center => VerticalAlignment.Center,
                _ => throw new ArgumentOutOfRangeException(nameof(a), a, null)
            };

        /// <summary>
        /// Reverse mapping; None is never returned, as above.
        /// </summary>
        public static VerticalAlignments ToVerticalAlignments(this VerticalAlignment a)
            => a switch
            {
                VerticalAlignment.Top => VerticalAlignments.Top,
                VerticalAlignment.Bottom => VerticalAlignments.Bottom,
                VerticalAlignment.Center => VerticalAlignments.Center,
                _ => throw new ArgumentOutOfRangeException(nameof(a), a, null)
            };
    }
}
