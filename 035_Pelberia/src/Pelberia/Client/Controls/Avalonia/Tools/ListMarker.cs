/*
 * Computes list continuation for a plain-text editor: when Enter is pressed at the end of a line
 * starting with a marker such as "- ", "* ", "• ", "3. " or "3) ", it produces the marker for the
 * next item. Markers are only recognized at column 0. TryHandleListEnter either appends a new item
 * after the current line or, when the next line is an item of the same kind, inserts the new item
 * before it and renumbers the numbered items that follow. Every entry point first requires the
 * caret to be at the end of a non-empty line.
 */
using System;
using System.Text;

namespace Pelberia.Client.Controls.Avalonia.Tools;

/// <summary>
/// Helpers for the canvas text editor's automatic list continuation.
/// </summary>
internal static class ListMarker
{
    internal const string Bullet = "• ";

    /// <summary>
    /// Returns the marker to auto-insert after pressing Enter in the line containing
    /// <paramref name="caretIndex"/>, or null when the line isn't part of a list.
    /// </summary>
    public static string? GetContinuation(string text, int caretIndex)
    {
        // e.g. "1. a" with the caret at 4 gives "2. ", while an empty item such as "1. " gives
        // null.
        if (!TryGetLineAtCaret(text, caretIndex, out var lineStart, out var lineEnd, requireEndOfLine: true))
            return null;

        return GetContinuationMarkerForLine(GetLineContent(text, lineStart, lineEnd));
    }

    public static bool TryHandleListEnter(string text, int caretIndex, out string newText, out int newCaretIndex)
    {
        newText = null!;
        newCaretIndex = 0;

        if (!TryGetLineAtCaret(text, caretIndex, out var lineStart, out var lineEnd, requireEndOfLine: true))
            return false;

        var line = GetLineContent(text, lineStart, lineEnd);
        var marker = GetContinuationMarkerForLine(line);
        if (marker == null)
            return false;

        // Non-negative only when the following line is a list item of the same kind.
        var nextLineStart = TryGetFollowingListItemLineStart(text, line, lineEnd);
        // The new item uses the same break style as the current line; after the last line it is
        // '\n'.
        var lineBreak = GetLineBreakAt(text, lineEnd);
        if (nextLineStart >= 0)
        {
            // Example: "1. a\n2. b" with the caret at 4 becomes "1. a\n2. \n2. b". The renumbering
            // then turns the old "2. b" into "3. b", and the caret lands at 8, after the new
            // marker.
            var insertAt = nextLineStart;
            var builder = new StringBuilder(text.Length + marker.Length + lineBreak.Length);
            builder.Append(text.AsSpan(0, insertAt));
            builder.Append(marker);
            builder.Append(lineBreak);
            builder.Append(text.AsSpan(insertAt));

            newText = builder.ToString();

            if (TryGetNumber(line, out var number, out var delimiter))
                newText = IncrementOrderedListNumbersAfter(newText, insertAt + marker.Length + lineBreak.Length, delimiter);

            newCaretIndex = insertAt + marker.Length;
            return true;
        }

        // Otherwise the item goes right after the current line, e.g. "- a" with the caret at 3
        // becomes "- a\n- " with the caret at 6.
        var insertion = lineBreak + marker;
        newText = text[..lineEnd] + insertion + text[lineEnd..];
        newCaretIndex = lineEnd + insertion.Length;
        return true;
    }

    /// <summary>
    /// Reports the range of a line that holds only a marker, such as "- " or "3. ". The length
    /// excludes the line break.
    /// </summary>
    public static bool TryGetEmptyListItemLineRange(string text, int caretIndex, out int lineStart, out int lineLength)
    {
        lineStart = 0;
        lineLength = 0;

        if (!TryGetLineAtCaret(text, caretIndex, out lineStart, out var lineEnd, requireEndOfLine: true))
            return false;

        if (!IsEmptyListItemLine(GetLineContent(text, lineStart, lineEnd)))
            return false;

        lineLength = lineEnd - lineStart;
        return true;
    }

    private static ReadOnlySpan<char> GetLineContent(string text, int lineStart, int lineEnd) =>
        text.AsSpan(lineStart, lineEnd - lineStart);

    private static string? GetContinuationMarkerForLine(ReadOnlySpan<char> line)
    {
        // An empty item yields no marker, so Enter on it does not produce another empty item.
        if (IsEmptyListItemLine(line))
            return null;

        if (TryGetMarkdownBulletPrefix(line, out var markdownBullet))
            return markdownBullet;

        // Any line starting with '•' continues with Bullet, even when no space follows the '•'.
        if (StartsWithLegacyBullet(line))
            return Bullet;

        if (!TryGetNumber(line, out var number, out var delimiter))
            return null;

        // e.g. "9) x" gives "10) ".
        return $"{number + 1}{delimiter} ";
    }

    /// <summary>
    /// Returns -1 when the current line is the last one, when the next line is blank or not an
    /// item, or when the kinds differ.
    /// </summary>
    private static int TryGetFollowingListItemLineStart(string text, ReadOnlySpan<char> currentLine, int lineEnd)
    {
        if (lineEnd >= text.Length)
            return -1;

        var nextLineStart = GetNextLineStart(text, lineEnd);
        if (nextLineStart >= text.Length)
            return -1;

        var nextLineEnd = GetLineEnd(text, nextLineStart);
        var nextLine = GetLineContent(text, nextLineStart, nextLineEnd);
        if (nextLine.Trim().IsEmpty || !IsListItemLine(nextLine) || !IsSameListKind(currentLine, nextLine))
            return -1;

        return nextLineStart;
    }

    /// <summary>
    /// Markdown bullets must use the same character and numbered items the same delimiter ("1."
    /// does not match "2)"). A legacy bullet accepts either a legacy or a markdown bullet on the
    /// next line.
    /// </summary>
    private static bool IsSameListKind(ReadOnlySpan<char> currentLine, ReadOnlySpan<char> nextLine)
    {
        if (TryGetMarkdownBulletPrefix(currentLine, out var currentBullet))
            return TryGetMarkdownBulletPrefix(nextLine, out var nextBullet) &&
                   currentBullet.Equals(nextBullet, StringComparison.Ordinal);

        if (TryGetNumber(currentLine, out _, out var currentDelimiter))
            return TryGetNumber(nextLine, out _, out var nextDelimiter) && currentDelimiter == nextDelimiter;

        return StartsWithLegacyBullet(currentLine) &&
               (StartsWithLegacyBullet(nextLine) || TryGetMarkdownBulletPrefix(nextLine, out _));
    }

    private static bool TryGetLineAtCaret(string text, int caretIndex, out int lineStart, out int lineEnd, bool requireEndOfLine)
    {
        lineStart = 0;
        lineEnd = 0;

        if (string.IsNullOrEmpty(text))
            return false;

        // The caret is clamped into the text, so out-of-range values are treated as its start or
        // end.
        var caret = Math.Clamp(caretIndex, 0, text.Length);
        lineStart = GetLineStart(text, caret);
        lineEnd = GetLineEnd(text, lineStart);
        // Together with the next check this rejects every empty line, whether it is in the middle
        // of the text or at its end.
        if (lineStart >= lineEnd && lineEnd != text.Length)
            return false;

        if (lineStart >= lineEnd && lineEnd == text.Length && lineStart == text.Length)
            return false;

        if (requireEndOfLine && !IsCaretAtVisualLineEnd(text, caret, lineStart, lineEnd))
            return false;

        return true;
    }

    private static bool IsCaretAtVisualLineEnd(string text, int caret, int lineStart, int lineEnd)
    {
        if (caret == lineEnd)
            return true;

        // Besides the exact line end, a caret between the '\r' and '\n' of a "\r\n" break also
        // counts, e.g. "1. a\r\n" with the caret at 5.
        if (caret < text.Length && text[caret] == '\n' && GetLineStart(text, Math.Max(0, caret - 1)) == lineStart)
            return true;

        if (lineEnd < text.Length && text[lineEnd] == '\r' && caret == lineEnd + 1 && caret < text.Length && text[caret] == '\n')
            return true;

        return false;
    }

    private static int GetLineStart(string text, int caret)
    {
        // Only '\n' starts a line here, while GetLineEnd also stops at '\r'. Searching from caret
        // - 1 keeps a caret placed right after a '\n' on the line that follows it.
        var search = Math.Max(0, caret - 1);
        var newlineIndex = text.LastIndexOf('\n', search);
        return newlineIndex == -1 ? 0 : newlineIndex + 1;
    }

    private static int GetLineEnd(string text, int lineStart)
    {
        for (var i = lineStart; i < text.Length; i++)
        {
            if (text[i] == '\n' || text[i] == '\r')
                return i;
        }

        return text.Length;
    }

    private static int GetNextLineStart(string text, int lineEnd)
    {
        // Skips exactly one "\r", "\n" or "\r\n" break.
        var next = lineEnd;
        if (next < text.Length && text[next] == '\r')
            next++;

        if (next < text.Length && text[next] == '\n')
            next++;

        return next;
    }

    private static string GetLineBreakAt(string text, int lineEnd)
    {
        if (lineEnd < text.Length && text[lineEnd] == '\r')
        {
            if (lineEnd + 1 < text.Length && text[lineEnd + 1] == '\n')
                return "\r\n";

            return "\r";
        }

        if (lineEnd < text.Length && text[lineEnd] == '\n')
            return "\n";

        // The last line has no break of its own, so a new item starts with '\n'.
        return "\n";
    }

    private static bool IsListItemLine(ReadOnlySpan<char> line) => TryGetListMarkerLength(line, out _);

    private static string IncrementOrderedListNumbersAfter(string text, int firstLineStart, char delimiter)
    {
        var lineStart = firstLineStart;
        while (lineStart < text.Length)
        {
            var lineEnd = GetLineEnd(text, lineStart);
            var line = GetLineContent(text, lineStart, lineEnd);
            // Renumbering stops at the first blank line, unnumbered line or line with another
            // delimiter. Each remaining line gets its own number plus one.
            if (line.Trim().IsEmpty || !TryGetNumber(line, out var number, out var lineDelimiter) || lineDelimiter != delimiter)
                break;

            var digits = 0;
            while (digits < line.Length && char.IsAsciiDigit(line[digits]))
                digits++;

            // The marker is the digits plus the delimiter and a space, e.g. 3 characters for "9.
            // x". Its replacement "10. " can be longer, so positions are recomputed from the
            // rebuilt text.
            var removedLength = digits + 2;
            var replacement = $"{number + 1}{delimiter} ";
            // Holds the length of the content after the marker, e.g. 1 for "9. x", so the next
            // step finds the new line end at lineStart + 4 + 1.
            var lineBreak = lineEnd - lineStart - removedLength;

            text = text.AsSpan(0, lineStart).ToString() +
                   replacement +
                   text.AsSpan(lineStart + removedLength).ToString();

            lineStart = GetNextLineStart(text, lineStart + replacement.Length + lineBreak);
        }

        return text;
    }

    private static bool IsEmptyListItemLine(ReadOnlySpan<char> line)
    {
        if (!TryGetListMarkerLength(line, out var markerLength))
            return false;

        return line[markerLength..].Trim().IsEmpty;
    }

    /// <summary>
    /// e.g. 2 for "- x", "* x" and "• x", and 4 for "12. x".
    /// </summary>
    private static bool TryGetListMarkerLength(ReadOnlySpan<char> line, out int markerLength)
    {
        markerLength = 0;

        if (TryGetMarkdownBulletPrefix(line, out _))
        {
            markerLength = 2;
            return true;
        }

        if (StartsWithLegacyBullet(line) && line.Length >= 2 && line[1] == ' ')
        {
            markerLength = 2;
            return true;
        }

        if (!TryGetNumber(line, out _, out _))
            return false;

        var digits = 0;
        while (digits < line.Length && char.IsAsciiDigit(line[digits]))
            digits++;

        markerLength = digits + 2;
        return true;
    }

    private static bool TryGetMarkdownBulletPrefix(ReadOnlySpan<char> line, out string prefix)
    {
        if (line.Length >= 2 && line[0] == '-' && line[1] == ' ')
        {
            prefix = "- ";
            return true;
        }

        if (line.Length >= 2 && line[0] == '*' && line[1] == ' ')
        {
            prefix = "* ";
            return true;
        }

        prefix = null!;
        return false;
    }

    private static bool StartsWithLegacyBullet(ReadOnlySpan<char> line) =>
        line.Length > 0 && line[0] == '•';

    private static bool TryGetNumber(ReadOnlySpan<char> line, out int number, out char delimiter)
    {
        number = 0;
        delimiter = '\0';

        var digits = 0;
        while (digits < line.Length && char.IsAsciiDigit(line[digits]))
            digits++;

        // Requires one or more ASCII digits followed by '.' or ')' and then a space, so neither
        // "3." alone nor "3.x" is an item. A run of digits too long for int fails to parse.
        if (digits == 0 || digits + 1 >= line.Length || (line[digits] != '.' && line[digits] != ')') ||
            line[digits + 1] != ' ')
        {
            return false;
        }

        delimiter = line[digits];
        return int.TryParse(line[..digits], out number);
    }
}
