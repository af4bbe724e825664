/*
 * Picks a substitute font family for a culture. Windows and other platforms each use their own
 * table, keyed by culture name, where every entry pairs a requested font with the family to use
 * instead. When a culture is passed explicitly, the first pair's replacement is returned whatever
 * font was requested. Otherwise the current culture is used, and only a matching font name is
 * replaced. Any lookup miss returns the input name unchanged.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Pelberia.Pdf;

public static class SettingsFontFamily
{
    private static readonly Dictionary<string, Tuple<string, string>[]> AvailableFontFamilyForWindows = new()
    {
        { // ja
            "ja-JP",
            new[] { Tuple.Create("Arial", "Yu Gothic UI"), Tuple.Create("Segoe UI", "Yu Gothic UI") }
        },
        { // es
            "es-ES",
            new[] { Tuple.Create("Arial", "Arial") }
        },
        { // ko
            "ko-KR",
            new[] { Tuple.Create("Arial", "Malgun Gothic"), Tuple.Create("Segoe UI", "Malgun Gothic") }
        },
        { // cn
            "zh-Hant",
            new[] { Tuple.Create("Arial", "Microsoft YaHei UI"), Tuple.Create("Segoe UI", "Microsoft YaHei UI") }
        }
    };

    /// <summary>
    /// Table used on every platform other than Windows, with a single pair for each culture.
    /// </summary>
    private static readonly Dictionary<string, Tuple<string, string>[]> AvailableFontFamilyForOS = new()
    {
        { // ja
            "ja-JP",
            new[] { Tuple.Create("Arial", "Hiragino Sans") }
        },
        { // es
            "es-ES",
            new[] { Tuple.Create("Arial", "Arial") }
        },
        { // ko
            "ko-KR",
            new[] { Tuple.Create("Arial", "Apple SD Gothic Neo") }
        },
        { // cn
            "zh-Hant",
            new[] { Tuple.Create("Arial", "PingFang SC") }
        }
    };

    /// <summary>
    /// On Windows, ("Segoe UI", "ko-KR") gives "Malgun Gothic" from the first pair. ("Segoe UI")
    /// under a ja-JP current culture gives "Yu Gothic UI", while ("Verdana") under ja-JP stays
    /// "Verdana".
    /// </summary>
    public static string GetFontFamily(string inputFontName, string cultureName = null)
    {
        var availableFontFamily = RuntimeInformation.IsOSPlatform(OSPlatform.Windows) ? AvailableFontFamilyForWindows : AvailableFontFamilyForOS;
        var result = inputFontName;

        if (!string.IsNullOrEmpty(cultureName))
        {
            // Culture keys use the dictionary's default case-sensitive comparison, so "ja-jp"
            // misses and the input font comes back.
            return availableFontFamily.TryGetValue(cultureName, out var cultureFonts) ? cultureFonts[0].Item2 : result;
        }

        if (availableFontFamily.TryGetValue(CultureInfo.CurrentCulture.Name, out var value))
        {
            foreach (var item in value)
            {
                // Ordinal and case-sensitive, so "arial" does not match "Arial" and is returned as
                // given.
                if (item.Item1.Equals(inputFontName))
                {
                    result = item.Item2;
                    break;
                }
            }
        }
        return result;
    }
}
