/*
 * Process-wide typeface cache keyed by family, weight, width and slant, so repeated requests reuse
 * one SKTypeface.
 */
using System.Collections.Concurrent;
using SkiaSharp;

namespace Pelberia.Client.Skia.Services
{
    public static class SkiaCache
    {
        private static readonly ConcurrentDictionary<(string, SKFontStyleWeight, SKFontStyleWidth, SKFontStyleSlant), SKTypeface>
            TypefaceCache =
                new ConcurrentDictionary<(string, SKFontStyleWeight, SKFontStyleWidth, SKFontStyleSlant), SKTypeface>();

        /// <summary>
        /// If two callers ask for a new key at once, GetOrAdd may run the factory twice, but only
        /// one result is stored and returned.
        /// </summary>
        public static SKTypeface GetTypeface(string familyName, SKFontStyleWeight weight, SKFontStyleWidth width, SKFontStyleSlant slant) => TypefaceCache.GetOrAdd((familyName, weight, width, slant), x => SKTypeface.FromFamilyName(x.Item1, x.Item2, x.Item3, x.Item4));
    }
}
