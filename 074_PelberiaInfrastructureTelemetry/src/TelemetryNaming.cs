/*
 * Turns telemetry activity names and action-context strings into PascalCase-style text.
 * ToHungarianNotation splits a value at every character that is not a letter or digit, then splits
 * each piece at camel-case boundaries, capitalizes each word and joins them. FormatActionContext
 * passes two recognized count formats through trimmed. It then splits on semicolons and dots and
 * formats each part, keeping parts it judges already formatted or meant literally.
 */
namespace Pelberia.Infrastructure.Telemetry;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

/// <summary>
/// Normalizes telemetry activity names into C# identifier-style Hungarian notation, e.g.
/// liveMatch.export -> LiveMatchExport
/// </summary>
public static class TelemetryNaming
{
    public static string? ToHungarianNotation(string? value)
    {
        if (string.IsNullOrWhiteSpace(value))
        {
            return null;
        }

        // A value with no letters is returned unchanged, e.g. "12-3".
        if (value.All(c => !char.IsLetter(c) || char.IsDigit(c)))
        {
            return value;
        }

        var parts = new List<string>();
        foreach (var segment in SplitSegments(value))
        {
            foreach (var word in SplitCamelCaseWords(segment))
            {
                parts.Add(CapitalizeWord(word));
            }
        }

        return parts.Count == 0 ? null : string.Concat(parts);
    }

    public static string? FormatActionContext(string? actionContext)
    {
        if (string.IsNullOrWhiteSpace(actionContext))
        {
            return null;
        }

        // Both recognized count formats return the trimmed text without any casing change.
        if (IsShareDialogSelectionCountsContext(actionContext))
        {
            return actionContext.Trim();
        }

        if (IsImportVideoDeleteByAngleContext(actionContext))
        {
            return actionContext.Trim();
        }

        // Semicolon parts are trimmed, empty ones are dropped, and each is formatted alone, e.g.
        // "exportAll; Save file" becomes "exportAll;SaveFile".
        return actionContext.Contains(';', StringComparison.Ordinal)
            ? string.Join(";", actionContext
                .Split(';', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(FormatActionContextSegment))
            : FormatActionContextSegment(actionContext);
    }

    private static string? FormatActionContextSegment(string segment)
    {
        if (string.IsNullOrWhiteSpace(segment))
        {
            return null;
        }

        // Pure numbers with optional signs, e.g. "-5" or "+12", stay as they are.
        if (segment.All(c => char.IsDigit(c) || c is '-' or '+'))
        {
            return segment;
        }

        // Dotted text is formatted piece by piece, e.g. "liveMatch.export" becomes
        // "LiveMatch.Export"; pieces already PascalCase with a second capital keep their form.
        return segment.Contains('.', StringComparison.Ordinal)
            ? string.Join(".", segment
                .Split('.', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries)
                .Select(FormatDottedSegment)
                .Where(part => !string.IsNullOrWhiteSpace(part)))
            : ShouldPreserveLiteralActionContext(segment)
                ? segment
                : FormatDottedSegment(segment);
    }

    private static bool IsShareDialogSelectionCountsContext(string actionContext)
    {
        // Matches exactly five comma-separated entries such as "A(1),C(0),D(2),L(0),T(3)".
        var parts = actionContext.Split(',', StringSplitOptions.TrimEntries);
        return parts.Length == 5 && parts.All(IsShareDialogSelectionCountSegment);
    }

    private static bool IsShareDialogSelectionCountSegment(string segment)
    {
        // The length check requires at least one digit between the parentheses, so "A()" is
        // rejected.
        if (segment.Length < 4 ||
            segment[1] != '(' ||
            segment[^1] != ')')
        {
            return false;
        }

        return segment[0] is 'A' or 'C' or 'D' or 'L' or 'T' &&
               segment[2..^1].All(char.IsDigit);
    }

    private static bool IsImportVideoDeleteByAngleContext(string actionContext)
    {
        var parts = actionContext.Split(',', StringSplitOptions.TrimEntries);
        // Every comma entry must be name(count), e.g. "Angle 1(2),Angle 3(1)"; a single such entry
        // also matches.
        return parts.Length > 0 && parts.All(IsImportVideoDeleteByAngleSegment);
    }

    private static bool IsImportVideoDeleteByAngleSegment(string segment)
    {
        return TryParseAngleNameWithCountSegment(segment, out _);
    }

    /// <summary>
    /// Accepts "name(count)" with a non-blank name and an all-digit count, e.g. "Angle 2(3)"; the
    /// count must parse as an int.
    /// </summary>
    private static bool TryParseAngleNameWithCountSegment(string segment, out int deletedCount)
    {
        deletedCount = 0;

        // The last '(' is used, so the name may itself hold parentheses, e.g. "Cam (left)(2)"
        // gives name "Cam (left)" and count 2; an index of 0 would mean an empty name.
        var openParen = segment.LastIndexOf('(');
        if (openParen <= 0 || segment[^1] != ')')
        {
            return false;
        }

        var countText = segment[(openParen + 1)..^1];
        if (countText.Length == 0 || !countText.All(char.IsDigit))
        {
            return false;
        }

        if (!int.TryParse(countText, out deletedCount))
        {
            return false;
        }

        return !string.IsNullOrWhiteSpace(segment[..openParen]);
    }

    /// <summary>
    /// e.g. "exportAll" is kept because it starts lowercase, "a:b c" is kept for its colon, and
    /// "Save file" has whitespace, so it is reformatted to "SaveFile".
    /// </summary>
    private static bool ShouldPreserveLiteralActionContext(string segment) =>
        IsShareDialogSelectionCountSegment(segment) ||
        segment.Contains(':', StringComparison.Ordinal) ||
        (!segment.Any(c => char.IsWhiteSpace(c) || c is '/' or '\\') &&
         (IsAlreadyHungarianNotation(segment) ||
          char.IsLower(segment[0]) ||
          segment.All(c => !char.IsLetter(c) || char.IsLower(c))));

    private static string FormatDottedSegment(string segment) =>
        IsAlreadyHungarianNotation(segment) ? segment : ToHungarianNotation(segment)!;

    /// <summary>
    /// Needs only letters or digits, a leading capital and at least one more capital, e.g.
    /// "LiveMatch" or "ABC"; "Export" does not qualify.
    /// </summary>
    private static bool IsAlreadyHungarianNotation(string segment) =>
        !string.IsNullOrWhiteSpace(segment) &&
        segment.All(char.IsLetterOrDigit) &&
        char.IsUpper(segment[0]) &&
        segment.Skip(1).Any(char.IsUpper);

    /// <summary>
    /// Yields maximal runs of letters and digits; separators are dropped and never produce empty
    /// segments.
    /// </summary>
    private static IEnumerable<string> SplitSegments(string value)
    {
        var current = new StringBuilder();
        foreach (var character in value)
        {
            if (!char.IsLetterOrDigit(character))
            {
                if (current.Length > 0)
                {
                    yield return current.ToString();
                    current.Clear();
                }

                continue;
            }

            current.Append(character);
        }

        if (current.Length > 0)
        {
            yield return current.ToString();
        }
    }

    private static IEnumerable<string> SplitCamelCaseWords(string segment)
    {
        if (string.IsNullOrWhiteSpace(segment))
        {
            return [];
        }

        if (!segment.Any(char.IsUpper))
        {
            return [segment];
        }

        var words = new List<string>();
        var builder = new StringBuilder();
        for (var i = 0; i < segment.Length; i++)
        {
            var character = segment[i];

            // Splits before a capital that follows a lowercase letter or is followed by one, so
            // "XMLParser" gives "XML" and "Parser", and "getHTTP" gives "get" and "HTTP".
            if (builder.Length > 0 &&
                char.IsUpper(character) &&
                (char.IsLower(segment[i - 1]) || (i + 1 < segment.Length && char.IsLower(segment[i + 1]))))
            {
                words.Add(builder.ToString());
                builder.Clear();
            }

            builder.Append(character);
        }

        if (builder.Length > 0)
        {
            words.Add(builder.ToString());
        }

        return words;
    }

    private static string CapitalizeWord(string word)
    {
        if (word.Length == 0)
        {
            return word;
        }

        if (word.Length == 1)
        {
            return char.ToUpperInvariant(word[0]).ToString();
        }

        // All-capital words of up to three letters stay as acronyms, e.g. "XML"; longer ones are
        // recased, so "HTTP" becomes "Http".
        if (word.All(char.IsUpper) && word.Length <= 3)
        {
            return word;
        }

        return char.ToUpperInvariant(word[0]) + word[1..].ToLowerInvariant();
    }
}
