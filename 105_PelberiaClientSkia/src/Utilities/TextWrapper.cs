/*
 * Wraps text into lines for a box of given width and height, using glyph widths supplied by the
 * caller instead of measuring anything itself. GetLinesOfText walks the characters once, tracking
 * the running line width, the last whitespace on the line and the width since that whitespace. For
 * each character it chooses between an explicit newline break, a break at the last whitespace and
 * a mid-word break. Each new line adds one glyph height, and once that exceeds the bound height
 * the method returns early with TextFits false and the lines gathered so far.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Client.Skia.Utilities;

public static class TextWrapper
{
    private enum TextWrappingAction
    {
        None,
        BreakLineCharacterLf,
        BreakLineCharacterCrLf,
        WholeWordBreakLine,
        BreakWord
    }

    /// <summary>
    /// TextFits false means wrapping stopped early; TextLines then holds only the lines produced
    /// before that point.
    /// </summary>
    public class TextWrapperResult
    {
        public TextWrapperResult(bool textFits, List<string> textLines)
        {
            TextFits = textFits;
            TextLines = textLines;
        }

        public bool TextFits { get; private set; }
        public List<string> TextLines { get; private set; }
    }

    /// <summary>
    /// Splits <paramref name="text"/> into lines that fit within <paramref name="boundWidth"/>
    /// using the supplied per-character glyph widths. Breaks on explicit newlines and on
    /// whitespace, and optionally crops words that are wider than the bound.
    /// </summary>
    public static TextWrapperResult GetLinesOfText(
        string text,
        float boundWidth,
        float boundHeight,
        float glyphHeight,
        float[] glyphWidths,
        bool wordCroppingAllowed = false,
        bool allowCharacterWidthOverflow = true,
        bool allowIfFontHeightBiggerThanBounds = true)
    {
        return GetLinesOfText(text.AsSpan(), boundWidth, boundHeight, glyphHeight, glyphWidths, wordCroppingAllowed, allowCharacterWidthOverflow, allowIfFontHeightBiggerThanBounds);
    }

    /// <summary>
    /// glyphWidths must have an entry for every non-surrogate character, because it is indexed by
    /// glyphMapIdx rather than by character position.
    /// </summary>
    public static TextWrapperResult GetLinesOfText(ReadOnlySpan<char> txtSpan,
        float boundWidth,
        float boundHeight,
        float glyphHeight, 
        float[] glyphWidths, 
        bool wordCroppingAllowed = false,
        bool allowCharacterWidthOverflow = true,
        bool allowIfFontHeightBiggerThanBounds = true)
    {
        if (txtSpan.IsEmpty)
            return new TextWrapperResult(true, new List<string>());

        // A box shorter than one glyph either fails with no lines or is stretched to exactly one
        // line's height.
        if (boundHeight < glyphHeight)
        {
            if (!allowIfFontHeightBiggerThanBounds)
            {
                return new TextWrapperResult(false, new List<string>());
            }

            boundHeight = glyphHeight;
        }

        int startIndexOfCurrentLine = 0;
        float lengthOfCurrentLineInPx = 0.0f;
        // lineHeight starts with the first line already counted; with glyphHeight 10 and
        // boundHeight 25, a second line brings it to 20 and a third to 30, which fails.
        float lineHeight = glyphHeight;
        
        // Increases lineHeight by one glyph height and reports whether it still fits
        bool CheckAndAddFontHeightToLineHeight()
        { 
            lineHeight += glyphHeight;
            bool textFits = lineHeight <= boundHeight;
            if (!textFits) return false;
            return true;
        }

        // indexOfWhiteSpace is the last whitespace on the current line, or -1;
        // lengthAfterWhiteSpaceInPx is the width of the characters after it up to i.
        int indexOfWhiteSpace = -1;
        float lengthAfterWhiteSpaceInPx = 0.0f;
        List<string> txtLinesList = new List<string>();
        int glyphMapIdx = 0;
        TextWrappingAction txtWrapAction = TextWrappingAction.None;

        for (int i = 0; i < txtSpan.Length; i++)
        {
            txtWrapAction = TextWrappingAction.None;
            bool sliceAdded = false;

            // Character i is counted before the break decision, so overflow checks include it.
            lengthOfCurrentLineInPx += glyphWidths[glyphMapIdx];
            if (char.IsWhiteSpace(txtSpan[i]))
            {
                indexOfWhiteSpace = i;
                lengthAfterWhiteSpaceInPx = 0.0f;
            }
            else
            {
                lengthAfterWhiteSpaceInPx += glyphWidths[glyphMapIdx];
            }

            // Newlines are tested before overflow, so a newline never triggers a width-based
            // break; '\r' and '\n' are whitespace, so indexOfWhiteSpace equals i here.
            if (IsBreakLineCharacterCrLf(txtSpan, i))
            {
                txtWrapAction = TextWrappingAction.BreakLineCharacterCrLf;
            }
            else if (IsBreakLineCharacterLf(txtSpan, i))
            {
                txtWrapAction = TextWrappingAction.BreakLineCharacterLf;
            }
            else if (lengthOfCurrentLineInPx > boundWidth)
            {
                // Overflow with no whitespace on this line. Without cropping, the method stops and
                // keeps the text before i. It also stops when one glyph alone is wider than the
                // bound and overflow is not allowed.
                if (indexOfWhiteSpace == -1)
                {
                    if (!wordCroppingAllowed)
                    {
                        AppendSliceIfNotEmpty(startIndexOfCurrentLine, i - startIndexOfCurrentLine, txtSpan, txtLinesList);
                        return new TextWrapperResult(false, txtLinesList);
                    }

                    if (glyphWidths[glyphMapIdx] > boundWidth && !allowCharacterWidthOverflow)
                    {
                        AppendSliceIfNotEmpty(startIndexOfCurrentLine, i - startIndexOfCurrentLine, txtSpan, txtLinesList);
                        return new TextWrapperResult(false, txtLinesList);
                    }
                    txtWrapAction = TextWrappingAction.BreakWord;
                }
                else
                {
                    txtWrapAction = TextWrappingAction.WholeWordBreakLine;
                }
            }

            switch (txtWrapAction)
            {
                case TextWrappingAction.BreakLineCharacterLf:
                case TextWrappingAction.BreakLineCharacterCrLf:
                    // The slice ends before the newline, and a blank line still yields an empty
                    // string, so "a\n\nb" gives "a", "", "b". The line is added before the height
                    // check, so it is kept even when that check fails.
                    AppendSlice(startIndexOfCurrentLine, indexOfWhiteSpace - startIndexOfCurrentLine, txtSpan, txtLinesList);
                    if (!CheckAndAddFontHeightToLineHeight()) 
                    {
                        return new TextWrapperResult(false, txtLinesList);
                    }

                    // indexOfWhiteSpace equals i here, so this sums no widths and resets the line
                    // width to 0.
                    lengthOfCurrentLineInPx = glyphWidths.Skip(indexOfWhiteSpace).Take(i - indexOfWhiteSpace).Sum();
                    startIndexOfCurrentLine = indexOfWhiteSpace + 1;
                    indexOfWhiteSpace = -1;
                    // For CR LF the loop skips the LF. The next line starts two characters after
                    // the CR, and glyphMapIdx advances by two together with the increment at the
                    // bottom of the loop.
                    if (txtWrapAction == TextWrappingAction.BreakLineCharacterCrLf)
                    {
                        // Skip the second @char due to CR LF
                        i++;
                        startIndexOfCurrentLine++;
                        glyphMapIdx++;
                    }
                    break;

                // Breaks at the last whitespace and drops that whitespace. With glyph width 3 and
                // boundWidth 10, "ab cd" overflows at c (12), so "ab" is emitted and the new line
                // starts at c with width 3, giving "ab", "cd". Whitespace at the start of a line
                // gives an empty slice, which adds no line and no height.
                case TextWrappingAction.WholeWordBreakLine:
                    sliceAdded = AppendSliceIfNotEmpty(startIndexOfCurrentLine, indexOfWhiteSpace - startIndexOfCurrentLine, txtSpan, txtLinesList);
                    if (sliceAdded)
                    {
                        if (!CheckAndAddFontHeightToLineHeight())
                        {
                            return new TextWrapperResult(false, txtLinesList);
                        }
                        
                    }

                    // Carries width into the new line: the widths of the characters after the
                    // whitespace up to and including character i.
                    lengthOfCurrentLineInPx = lengthAfterWhiteSpaceInPx;
                    startIndexOfCurrentLine = indexOfWhiteSpace +1;
                    indexOfWhiteSpace = -1;
                    break;

                case TextWrappingAction.BreakWord:
                    // lengthOfCurrentLine is true when character i alone overflows an empty line;
                    // it then gets a line of its own and the next line starts empty. Otherwise the
                    // text before i is emitted and i starts the next line: with cropping allowed,
                    // "abcde" at width 3 per glyph and boundWidth 10 gives "abc", "de".
                    bool lengthOfCurrentLine = i == startIndexOfCurrentLine;
                    int length = (lengthOfCurrentLine) ? 1 : i - startIndexOfCurrentLine;
                    //only add the slice when it is not a white space and the white space is the only character in the sequence
                    if (!(char.IsWhiteSpace(txtSpan[i]) && lengthOfCurrentLine))
                    {
                        sliceAdded = AppendSliceIfNotEmpty(startIndexOfCurrentLine, length, txtSpan, txtLinesList);
                    }

                    lengthOfCurrentLineInPx = lengthOfCurrentLine ? 0.0f :  glyphWidths[glyphMapIdx];
                    startIndexOfCurrentLine = lengthOfCurrentLine ? i + 1 : i;
                    indexOfWhiteSpace = -1;
                    if (sliceAdded)
                    {
                        if (!CheckAndAddFontHeightToLineHeight()) 
                        {
                            return new TextWrapperResult(false, txtLinesList);
                        }
                    }
                    break;
            }

            // Only non-surrogate characters advance glyphMapIdx, so each surrogate code unit reads
            // the width at the current index.
            if (!char.IsSurrogate(txtSpan[i]))
            {
                glyphMapIdx += 1;
            }
        }

        // Append last slice of remaining text of txtSpan
        if (IsCharacterBreakLineAction(txtWrapAction))
        {
            AppendSlice(startIndexOfCurrentLine, txtSpan.Length - startIndexOfCurrentLine, txtSpan, txtLinesList);
        }
        else
        {
            AppendSliceIfNotEmpty(startIndexOfCurrentLine, txtSpan.Length - startIndexOfCurrentLine, txtSpan, txtLinesList);
        }
        return new TextWrapperResult(true, txtLinesList);
    }

    private static bool IsBreakLineCharacterLf(ReadOnlySpan<char> txtSpan, int i)
    {
        return txtSpan[i] == '\n';
    }

    private static bool IsBreakLineCharacterCrLf(ReadOnlySpan<char> txtSpan, int i)
    {
        // Needs a following LF; a lone CR is treated as ordinary whitespace.
        return txtSpan[i] == '\r' && i + 1 < txtSpan.Length && txtSpan[i + 1] == '\n';
    }

    private static bool IsCharacterBreakLineAction(TextWrappingAction action)
    {
        return action is TextWrappingAction.BreakLineCharacterCrLf or TextWrappingAction.BreakLineCharacterLf;
    }

    /// <summary>
    /// The return value tells callers whether a line was added, and so whether to charge a line
    /// height.
    /// </summary>
    private static bool AppendSliceIfNotEmpty(int startIndex, int length, ReadOnlySpan<char> txtSpan, List<string> list)
    {
        if (length <= 0) return false;
        AppendSlice(startIndex, length, txtSpan, list);
        return true;
    }

    private static void AppendSlice(int startIndex, int length, ReadOnlySpan<char> txtSpan, List<string> list)
    {
        list.Add(txtSpan.Slice(startIndex, length).ToString());
    }
}
