/*
 * Splits a hot-key description such as "Ctrl+Shift+A" into display segments. Key names become
 * chips, while the "+" separators and an optional "Hold " prefix stay plain text. Multi-word key
 * names from HotKeyConfig are swapped for placeholders before the split on '+' and restored
 * afterwards, so a name containing a space stays whole. Blank or "None" text yields one plain
 * segment holding DefaultWhenNone.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Avalonia.Data.Converters;
using Pelberia.Client.Skia.Services;

namespace Pelberia.Editor.View.ValueConverters
{
    public class HotKeyDescriptionToSegmentsConverter : IValueConverter
    {
        public string DefaultWhenNone { get; set; }

        public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            var defaultText = DefaultWhenNone ?? string.Empty;

            // Strip a leading "Hold " prefix; it is rendered as its own segment
            var holdPrefix = HotKeyDescriptionSelector.HoldPrefix;
            bool isHold = !string.IsNullOrEmpty(text) && text.StartsWith(holdPrefix, StringComparison.Ordinal);
            if (isHold)
            {
                // For example, "Hold Ctrl+A" becomes "Ctrl+A", and isHold lets the prefix be added
                // back as its own segment below.
                text = text[holdPrefix.Length..].TrimStart();
            }

            if (string.IsNullOrWhiteSpace(text) || string.Equals(text, "None", StringComparison.Ordinal))
            {
                return new[] { new HotKeyDisplaySegment(defaultText, false) };
            }

            // Replace key names containing spaces with placeholders so they are not split
            var specialNames = HotKeyConfig.GetKeyNames()
                .Where(k => k.Contains(' '))
                .OrderByDescending(x => x.Length)
                .ToList();

            var protectedText = text;
            var placeholderMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            int sepIndex = 0;
            // Names are handled longest first, so a shorter name contained in a longer one cannot
            // break up the longer match.
            foreach (var name in specialNames)
            {
                if (protectedText.Contains(name, StringComparison.OrdinalIgnoreCase))
                {
                    // Each replaced name gets its own numbered placeholder, such as __MWKEY0__ and
                    // __MWKEY1__, so several multi-word keys can be restored independently.
                    var placeholder = $"__MWKEY{sepIndex}__";
                    placeholderMap[placeholder] = name;
                    protectedText = protectedText.Replace(name, placeholder, StringComparison.OrdinalIgnoreCase);
                    sepIndex++;
                }
            }

            var tokens = protectedText.Split('+', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .ToList();

            // Restore protected keys
            for (var i = 0; i < tokens.Count; i++)
            {
                // Only whole tokens equal to a placeholder are restored, and a restored name takes
                // its casing from HotKeyConfig rather than from the input.
                if (placeholderMap.TryGetValue(tokens[i], out var original))
                {
                    tokens[i] = original;
                }
            }

            // Fallback: treat the whole string as a single plain segment
            if (tokens.Count == 0)
            {
                // Reached when the text holds only separators, such as "+" or " + ", which leave
                // nothing after splitting with RemoveEmptyEntries.
                if (!isHold)
                {
                    return new[] { new HotKeyDisplaySegment(text, false) };
                }

                return new[] { new HotKeyDisplaySegment("Hold ", false), new HotKeyDisplaySegment(text, false) };
            }

            // n keys need n chips and n-1 separators, plus one slot for the hold prefix; for
            // example, three keys with hold give a capacity of 6.
            var segments = new List<HotKeyDisplaySegment>((isHold ? 1 : 0) + tokens.Count * 2 - 1);
            if (isHold)
            {
                segments.Add(new HotKeyDisplaySegment("Hold ", false));
            }

            for (var i = 0; i < tokens.Count; i++)
            {
                if (i > 0)
                {
                    segments.Add(new HotKeyDisplaySegment("+", false));
                }

                segments.Add(new HotKeyDisplaySegment(tokens[i], true));
            }

            return segments;
        }

        public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }

    public sealed record HotKeyDisplaySegment(string Text, bool IsChip);
}
