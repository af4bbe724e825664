using System;
using System.Collections.Generic;

namespace Pelberia.Editor.Model.Configuration
{
    /// <summary>
    /// Parses SystemHotkey shortcut display strings into segments, identifying key badges.
    /// 
    /// Operates on full strings only - no streaming/tokenization support.
    /// </summary>
    public static class SystemHotkeySegmentParser
    {
        /// <summary>
        /// Known key badge tokens, taken from the hot key configuration.
        /// 
        /// These are the text representations of keys displayed to the user within configured shortcuts.
        /// </summary>
        private static IEnumerable<string> KnownKeyBadgeTokens =>
            Pelberia.Client.Skia.Services.HotKey.Configuration?.GetKeyBadgeTokens()
            ?? [];

        /// <summary>
        /// Parses a SystemHotkey shortcut display string, classifying segments by whether they are key badges.
        /// </summary>
        /// <param name="text">The shortcut display string to parse.</param>
        /// <returns>An enumerable of segments in display order, with IsBadge flag indicating badge status.</returns>
        public static IEnumerable<SystemHotkeySegment> ParseShortcutSegments(string text)
        {
            // Null, empty or whitespace-only input yields no segments at all.
            if (string.IsNullOrWhiteSpace(text))
                yield break;

            // Handle bracket notation (e.g., "[Ctrl] Left Arrow")
            if (text.Contains('[', StringComparison.Ordinal))
            {
                // Any '[' switches the whole string to bracket parsing; plus-delimited badge
                // matching is then skipped even for text outside the brackets.
                foreach (var segment in ParseBracketNotationSegments(text))
                    yield return segment;

                yield break;
            }

            // Parse plus-delimited notation
            int position = 0;
            while (position < text.Length)
            {
                // Try to match a key badge
                string? badgeMatch = TryExtractKeyBadge(text, position);
                // A badge match always has length at least 1 when tokens are non-empty, so the
                // loop advances; an empty token in the configuration would match without moving
                // position and loop forever.
                if (badgeMatch != null)
                {
                    yield return new SystemHotkeySegment(badgeMatch, IsBadge: true);
                    // The token text from the configuration is returned, not the substring of the
                    // input, so the badge takes the configured casing: "ctrl" in the input shows
                    // as the token's own spelling.
                    position += badgeMatch.Length;
                    continue;
                }

                // Accumulate text until next badge
                int nextBadgeStart = FindNextBadgeStart(text, position);
                // nextBadgeStart is never below position, so the substring length is never
                // negative; text between badges, such as "+", becomes a plain segment.
                string plainText = text.Substring(position, nextBadgeStart - position);
                if (!string.IsNullOrEmpty(plainText))
                    yield return new SystemHotkeySegment(plainText, IsBadge: false);

                position = nextBadgeStart;
            }
        }

        /// <summary>
        /// Parses bracket-notation shortcuts (e.g., "[Ctrl] Left Arrow") into segments.
        /// </summary>
        private static IEnumerable<SystemHotkeySegment> ParseBracketNotationSegments(string text)
        {
            int position = 0;
            // Each pass either yields up to the end and stops, or moves position past a closing
            // bracket, so the loop always ends.
            while (position < text.Length)
            {
                int openBracket = text.IndexOf('[', position);
                if (openBracket < 0)
                {
                    string remaining = text.Substring(position);
                    if (!string.IsNullOrEmpty(remaining))
                        yield return new SystemHotkeySegment(remaining, IsBadge: false);
                    yield break;
                }

                // Yield preceding plain text
                if (openBracket > position)
                    yield return new SystemHotkeySegment(text.Substring(position, openBracket - position), IsBadge: false);

                // A ']' before the first '[' is kept as plain text, since only ']' after an
                // opening bracket is searched.
                int closeBracket = text.IndexOf(']', openBracket + 1);
                if (closeBracket < 0)
                {
                    // No closing bracket - treat rest as plain text
                    yield return new SystemHotkeySegment(text.Substring(openBracket), IsBadge: false);
                    yield break;
                }

                // Whitespace inside brackets is trimmed; empty brackets such as "[ ]" produce no
                // segment and are dropped from the output.
                string keyName = text.Substring(openBracket + 1, closeBracket - openBracket - 1).Trim();
                if (keyName.Length > 0)
                    yield return new SystemHotkeySegment(keyName, IsBadge: true);

                position = closeBracket + 1;
            }
        }

        /// <summary>
        /// Attempts to extract a key badge at the current position.
        ///
        /// Returns null if no known badge is found at this position.
        ///
        /// Matches are case-insensitive and validated by token boundaries (the character preceding
        /// the token must not be a letter or digit, and the character following the token must not be
        /// a letter or digit — enforces isolation).
        /// </summary>
        private static string? TryExtractKeyBadge(string text, int startIndex)
        {
            // A token is only tried where the preceding character is not a letter or digit, so
            // "Ctrl" is not found inside "MyCtrl".
            if (startIndex >= text.Length || !IsTokenBoundaryBefore(text, startIndex))
                return null;

            // The first matching token wins, so a shorter token listed before a longer one sharing
            // its prefix takes precedence only when the boundary check after it also passes.
            foreach (var token in KnownKeyBadgeTokens)
            {
                if (startIndex + token.Length <= text.Length &&
                    string.Compare(text, startIndex, token, 0, token.Length, StringComparison.OrdinalIgnoreCase) == 0 &&
                    IsTokenBoundaryAfter(text, startIndex + token.Length))
                {
                    // A missing configuration yields no tokens, so the whole string comes back as
                    // one plain segment.
                    return token;
                }
            }

            return null;
        }

        /// <summary>
        /// Returns true if the character at index is NOT preceded by a letter or digit.
        /// At index 0, always returns true (no preceding character).
        /// </summary>
        private static bool IsTokenBoundaryBefore(string text, int index) =>
            index == 0 || !char.IsLetterOrDigit(text[index - 1]);

        /// <summary>
        /// Returns true if the character at index is NOT followed by a letter or digit.
        /// At or beyond text length, always returns true (no following character).
        /// </summary>
        private static bool IsTokenBoundaryAfter(string text, int index) =>
            index >= text.Length || !char.IsLetterOrDigit(text[index]);

        /// <summary>
        /// Finds the next position where a badge extraction attempt would succeed.
        /// </summary>
        private static int FindNextBadgeStart(string text, int startIndex)
        {
            // Scans from startIndex itself; the caller only reaches here after a failed match at
            // startIndex, so the result is always past it, or text.Length when no badge remains.
            for (int i = startIndex; i < text.Length; i++)
            {
                if (TryExtractKeyBadge(text, i) != null)
                    return i;
            }
            return text.Length;
        }
    }
}
