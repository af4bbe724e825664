/*
 * Turns a markdown string into a measured stack of drawable blocks for a Skia canvas, using
 * Markdig to parse and RichTextKit to shape text. CreateLayout normalizes line endings and turns
 * each extra blank line into a marker paragraph. It then parses with a shared pipeline and walks
 * the top-level blocks into IMarkdownBlock objects: plain text, indented list text, spacers,
 * rules, quotes, code boxes and tables. Inline content is flattened into one RichString per block
 * by AppendInlines, which re-applies a MarkdownStyle value before each run. The resulting
 * MarkdownLayout stacks the blocks vertically, adding each block's SpacingAfter only between
 * neighbours, and can cap its height so painting stops once that cap is used up.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Markdig;
using Markdig.Extensions.Tables;
using Markdig.Helpers;
using Markdig.Syntax;
using Markdig.Syntax.Inlines;
using SkiaSharp;
using Pelberia.Client.Skia.Layout;
using Topten.RichTextKit;
using HorizontalAlignment = SkiaSharp.SKTextAlign;

namespace Pelberia.Client.Skia.Utilities
{
    /// <summary>
    /// Renders a practical subset of CommonMark + GFM onto a Skia canvas.
    /// Supports headings, paragraphs, emphasis, bold, italic,
    /// strikethrough, links, and inline code.
    /// Supports ordered and unordered lists with nesting, horizontal rules, and fenced code blocks.
    /// </summary>
    public static class SkiaMarkdownRenderer
    {
        /// <summary>
        /// Inset applied on every side of a table cell, so each column width carries twice this
        /// value on top of its text width.
        /// </summary>
        private const float TableCellPadding = 4f;
        /// <summary>
        /// Left offset per list nesting level, measured from the list's outer left edge: depth 0 is
        /// 18 and depth 1 is 36.
        /// </summary>
        private const float ListIndent = 18f;
        /// <summary>
        /// Distance from a quote's left edge to its inner blocks; the bar is drawn inside this
        /// margin.
        /// </summary>
        private const float QuoteIndent = 12f;
        private const float QuoteBorderWidth = 3f;
        /// <summary>
        /// Fixed height of a thematic break block; the line is drawn through its middle.
        /// </summary>
        private const float HorizontalRuleHeight = 10f;
        private const string MonospaceFontFamily = "Courier New";
        /// <summary>
        /// Built once and shared by every parse. Advanced extensions supply the pipe tables and
        /// tilde strikethrough handled below. Soft line breaks become hard ones, so each source
        /// newline inside a paragraph reaches AppendInlines as a LineBreakInline and renders as its
        /// own line.
        /// </summary>
        static readonly MarkdownPipeline Pipeline = new MarkdownPipelineBuilder()
            .UseAdvancedExtensions()
            .UseSoftlineBreakAsHardlineBreak()
            .Build();
        /// <summary>
        /// ExpandExtraBlankLines places this alone on a line, so Markdig produces a paragraph that
        /// IsParagraphSpacer recognises and turns into empty vertical space.
        /// </summary>
        private const char BlankLineSpacerMarker = '\u200B';
        /// <summary>
        /// Matches runs of three or more newlines, which after normalization means at least two
        /// blank lines in a row. The timeout makes a runaway match throw instead of hanging.
        /// </summary>
        private static readonly Regex ExtraBlankLinesRegex = new Regex(
            "\\n{3,}",
            RegexOptions.Compiled,
            TimeSpan.FromSeconds(30));
        /// <summary>
        /// Matches a possible fence line: up to three leading spaces, a run of at least three
        /// backticks or tildes in group 1, and the rest of the line in group 2.
        /// </summary>
        private static readonly Regex FencedCodeLineRegex = new Regex(
            "^ {0,3}(`{3,}|~{3,})(.*)$",
            RegexOptions.Compiled,
            TimeSpan.FromSeconds(30));
        /// <summary>
        /// Shared empty container returned for missing or paragraph-less table cells; its
        /// FirstChild is null, so IsEmptyInlines treats it as empty, and it is only read here,
        /// never appended to.
        /// </summary>
        private static readonly ContainerInline EmptyCellInlines = new ContainerInline();

        // =================================================================
        //  PUBLIC API
        // =================================================================
        public static MarkdownLayout CreateLayout(
            string markdown,
            SKPaint paint,
            SKRect area,
            bool wrapText,
            bool canTruncate,
            HorizontalAlignment horizontalAlignment,
            bool isStroked,
            bool isUnderline,
            bool isBold,
            bool isItalic)
        {
            // The font family falls back to the default typeface's family when the paint has no
            // typeface. Strikethrough starts off and is only switched on later by tilde emphasis.
            var style = new MarkdownStyle(
                paint.Typeface?.FamilyName ?? SKTypeface.Default.FamilyName,
                paint.TextSize,
                paint.Color,
                isBold,
                isItalic,
                isUnderline,
                false,
                isStroked,
                horizontalAlignment);

            // Null or empty input skips parsing and yields a document with no blocks, so the
            // layout measures 0 by 0.
            MarkdownDocument document = string.IsNullOrEmpty(markdown)
                ? new MarkdownDocument()
                : Markdown.Parse(PreprocessMarkdown(markdown), Pipeline);
            List<IMarkdownBlock> blocks = BuildBlocks(document, style, area.Width, wrapText);
            MarkdownLayout layout = MarkdownLayout.FromBlocks(blocks, area.Width, canTruncate);

            // The cap is never less than one line height of the paint, so even a very small area
            // keeps room for a first line. Without truncation the cap stays at float.MaxValue and
            // every block is painted.
            if (canTruncate)
            {
                layout.TrimToHeight(Math.Max(SkiaTextUtils.GetLineHeight(paint), area.Height));
            }

            return layout;
        }

        /// <summary>
        /// Only decides whether the content fits and leaves the placement rule to
        /// SkiaTextUtils.CalculateTopLeft; pass MarkdownLayout.MeasuredHeight as the content
        /// height.
        /// </summary>
        public static SKPoint CalculateTopLeft(SKRect area, float contentHeight, VerticalAlignment verticalAlignment)
        {
            bool fits = contentHeight <= area.Height;
            return SkiaTextUtils.CalculateTopLeft(area, contentHeight, fits, verticalAlignment);
        }

        private static string PreprocessMarkdown(string markdown)
        {
            // CRLF is replaced before lone CR so a Windows line ending becomes one newline, not
            // two; the blank-line regex counts newlines only.
            markdown = markdown.Replace("\r\n", "\n").Replace('\r', '\n');
            return ExpandExtraBlankLines(markdown);
        }

        /// <summary>
        /// Markdown treats runs of blank lines as one structural separator. To preserve the caller's
        /// visible layout, we keep the paragraph boundary and add invisible spacer paragraphs for
        /// each extra blank line.
        /// </summary>
        private static string ExpandExtraBlankLines(string markdown)
        {
            // Example: "a\n\n\n\nb" holds a run of four newlines, so extraLineCount is 2. The run
            // becomes two newlines followed by two copies of newline, marker, two newlines. Each
            // marker then sits on its own line between blank lines and parses as a separate
            // paragraph.
            return ExtraBlankLinesRegex.Replace(markdown, match =>
            {
                // Match.Index refers to the string before replacement, which is the one the
                // closure captured, so the fence scan sees the text as written. Runs inside a code
                // fence are returned unchanged because code blocks render their blank lines
                // literally.
                if (IsInsideFencedCode(markdown, match.Index))
                {
                    return match.Value;
                }
                // Two newlines already form one paragraph break; only the newlines beyond those
                // two become spacers.
                int extraLineCount = match.Length - 2;
                var builder = new StringBuilder("\n\n");
                for (int i = 0; i < extraLineCount; i++)
                {
                    builder.Append('\n')
                        .Append(BlankLineSpacerMarker)
                        .Append("\n\n");
                }

                return builder.ToString();
            });
        }

        /// <summary>
        /// Replays every fence line before index and reports whether a fence is still open there.
        /// Example: a line of three backticks opens a fence. A later tilde line neither closes it
        /// nor opens another, and a line of four backticks with nothing after it closes it. Lines
        /// indented four or more spaces never match as fences.
        /// </summary>
        private static bool IsInsideFencedCode(string markdown, int index)
        {
            string? openFence = null;
            // Each match starts at a newline, so the prefix ends at a line end and its last piece
            // is a complete line.
            foreach (string line in markdown.Substring(0, index).Split('\n'))
            {
                Match fence = FencedCodeLineRegex.Match(line);
                if (!fence.Success)
                {
                    continue;
                }

                string marker = fence.Groups[1].Value;
                string rest = fence.Groups[2].Value;
                if (openFence == null)
                {
                    // A backtick run whose remainder holds a backtick does not open a fence and
                    // stays ordinary text; a tilde run opens one whatever follows it.
                    if (marker[0] != '`' || !rest.Contains('`'))
                    {
                        openFence = marker;
                    }
                }
                else if (marker[0] == openFence[0] && marker.Length >= openFence.Length && rest.Trim().Length == 0)
                {
                    // Reached only when the line uses the opening fence character, is at least as
                    // long, and has only whitespace after the run; shorter or mismatched runs
                    // leave the fence open.
                    openFence = null;
                }
            }

            return openFence != null;
        }

        // =================================================================
        //  BLOCK BUILDER
        // =================================================================

        /// <summary>
        /// Default vertical gap for block-level rendering (headings, fenced code, blockquotes,
        /// tables, horizontal rules). Roughly half the body font size — comfortable air between
        /// adjacent blocks without the wide gap an entire empty line would create.
        /// </summary>
        private static float GetDefaultBlockSpacing(float fontSize)
        {
            // Example: a base font of 16 gives a gap of 8.
            return fontSize * 0.5f;
        }

        /// <summary>
        /// Eligible paragraph separation should feel heavier than the default block gap, similar
        /// to the usual "full blank line" spacing. Use a sub-line gap so three newlines read as
        /// lighter than an empty paragraph block.
        /// </summary>
        private static float GetParagraphSpacing(float fontSize)
        {
            // With a base font of 16 this is 12, and a spacer paragraph adds another 12 of its own
            // height.
            return fontSize * 0.75f;
        }

        private static float GetListItemSpacing(float fontSize)
        {
            // Gap after each list paragraph, taken from the list's own style size; 8 for a 16
            // font.
            return fontSize * 0.5f;
        }

        private static List<IMarkdownBlock> BuildBlocks(
            MarkdownDocument document,
            MarkdownStyle baseStyle,
            float maxWidth,
            bool wrapText)
        {
            // Only top-level blocks are walked here; quote and list children are handled by their
            // own builders, and a block type without a case adds no output.
            var blocks = new List<IMarkdownBlock>();
            foreach (Block block in document)
            {
                switch (block)
                {
                    case HeadingBlock heading:
                    {
                        // The heading size multiplies the base size by GetHeadingScale, so a
                        // level-2 heading at base 16 becomes 24, while the gap after it still
                        // comes from the base size.
                        MarkdownStyle style = baseStyle with
                        {
                            FontSize = baseStyle.FontSize * GetHeadingScale(heading.Level)
                        };
                        blocks.Add(CreateParagraphBlock(heading.Inline, style, maxWidth, wrapText,
                            GetDefaultBlockSpacing(baseStyle.FontSize)));
                        break;
                    }

                    case ParagraphBlock paragraph:
                        // An invisible spacer paragraph (left by stripped extra blank lines) must
                        // keep its vertical gap even when empty, so emit a spacer rather than skip.
                        if (IsParagraphSpacer(paragraph))
                        {
                            blocks.Add(new ParagraphSpacerBlock(
                                GetParagraphSpacing(baseStyle.FontSize)));
                            break;
                        }

                        // Checked after the spacer test because a spacer paragraph does have
                        // content; truly empty paragraphs add neither a block nor a gap.
                        if (IsParagraphEmpty(paragraph))
                        {
                            break;
                        }

                        blocks.Add(CreateParagraphBlock(paragraph.Inline, baseStyle, maxWidth, wrapText,
                            GetParagraphSpacing(baseStyle.FontSize)));
                        break;

                    case ListBlock list:
                        // List items are flattened into consecutive indented blocks rather than
                        // one container, and each carries its own spacing.
                        blocks.AddRange(CreateListBlocks(list, baseStyle, maxWidth, wrapText, depth: 0));
                        break;

                    case Table table:
                        blocks.Add(CreateTableBlock(table, baseStyle, maxWidth, wrapText,
                            GetDefaultBlockSpacing(baseStyle.FontSize)));
                        break;

                    case ThematicBreakBlock thematicBreak:
                        // The rule spans the full available width, not the width of any text.
                        blocks.Add(new HorizontalRuleBlock(maxWidth, baseStyle.Color,
                            GetDefaultBlockSpacing(baseStyle.FontSize)));
                        break;

                    case QuoteBlock quoteBlock:
                        blocks.Add(CreateQuoteBlock(quoteBlock, baseStyle, maxWidth,
                            GetDefaultBlockSpacing(baseStyle.FontSize)));
                        break;

                    // Matches both fenced and indented code, since Markdig's fenced code block is
                    // a CodeBlock subtype.
                    case CodeBlock codeBlock:
                        blocks.Add(CreateCodeBlock(codeBlock, baseStyle, maxWidth,
                            GetDefaultBlockSpacing(baseStyle.FontSize)));
                        break;

                    default:
                        break;
                }
            }

            return blocks;
        }

        private static bool IsParagraphEmpty(ParagraphBlock paragraph)
        {
            // A paragraph with no inline container, or one with no inline children, counts as
            // empty.
            return paragraph.Inline?.FirstChild == null;
        }

        /// <summary>
        /// True when a paragraph is one of the invisible spacers created by
        /// <see cref="ExpandExtraBlankLines"/>, in which case its literal <see cref="BlankLineSpacerMarker"/>
        /// is swallowed from the rendered text but its gap is kept.
        /// </summary>
        private static bool IsParagraphSpacer(ParagraphBlock paragraph)
        {
            Inline firstChild = paragraph.Inline?.FirstChild;
            // Only a paragraph whose sole inline is one literal qualifies; any emphasis, link or
            // second inline rules it out. An empty literal also passes, since All is true when
            // there are no characters.
            if (firstChild is not LiteralInline literal || firstChild.NextSibling != null)
            {
                return false;
            }

            return literal.Content.ToString().All(c => c == BlankLineSpacerMarker);
        }

        private static BlockquoteBlock CreateQuoteBlock(
            QuoteBlock quoteBlock,
            MarkdownStyle baseStyle,
            float maxWidth,
            float spacingAfter)
        {
            // Quote text is forced italic. The inner width subtracts the indent, the bar width and
            // a further 6, and never goes below 0. Everything inside a quote wraps, whatever
            // wrapText the caller chose.
            var quoteStyle = baseStyle with { Italic = true };
            float innerWidth = Math.Max(0f,
                maxWidth - QuoteIndent - QuoteBorderWidth - 6f);

            var innerBlocks = new List<IMarkdownBlock>();
            foreach (Block block in quoteBlock)
            {
                switch (block)
                {
                    case ParagraphBlock paragraph when IsParagraphSpacer(paragraph):
                        innerBlocks.Add(new ParagraphSpacerBlock(
                            GetParagraphSpacing(quoteStyle.FontSize)));
                        break;

                    // Unlike the top level, quote paragraphs are not tested for emptiness, so any
                    // paragraph with an inline container adds a text block and its gap.
                    case ParagraphBlock paragraph when paragraph.Inline != null:
                        innerBlocks.Add(new RichTextBlock(
                            BuildRichText(paragraph.Inline, quoteStyle, innerWidth, wrapText: true),
                            GetParagraphSpacing(quoteStyle.FontSize)));
                        break;

                    case ListBlock list:
                        innerBlocks.AddRange(CreateListBlocks(list, quoteStyle, innerWidth, wrapText: true, depth: 0));
                        break;

                    case HeadingBlock heading:
                    {
                        // Headings inside a quote keep the italic quote style and scale from the
                        // quote font size, while their gap uses the outer base size.
                        MarkdownStyle headingStyle = quoteStyle with
                        {
                            FontSize = quoteStyle.FontSize * GetHeadingScale(heading.Level)
                        };
                        innerBlocks.Add(CreateParagraphBlock(heading.Inline, headingStyle, innerWidth,
                            wrapText: true,
                            GetDefaultBlockSpacing(baseStyle.FontSize)));
                        break;
                    }

                    case CodeBlock codeBlock:
                        innerBlocks.Add(CreateCodeBlock(codeBlock, quoteStyle, innerWidth,
                            GetDefaultBlockSpacing(baseStyle.FontSize)));
                        break;

                    case QuoteBlock nested:
                        // Nested quotes are built recursively with the narrower inner width, so
                        // each level moves its content further right by the indent plus the bar.
                        innerBlocks.Add(CreateQuoteBlock(nested, quoteStyle, innerWidth,
                            GetParagraphSpacing(quoteStyle.FontSize)));
                        break;

                    default:
                        break;
                }
            }

            // The bar colour comes from the outer base colour, and the quote's own gap comes from
            // spacingAfter, while inner blocks keep their own gaps.
            return new BlockquoteBlock(innerBlocks, QuoteIndent, baseStyle.Color, spacingAfter);
        }

        private static CodeFenceBlock CreateCodeBlock(
            CodeBlock codeBlock,
            MarkdownStyle baseStyle,
            float maxWidth,
            float spacingAfter)
        {
            string code = GetCodeBlockText(codeBlock);
            // Code uses the monospace family at 90 percent of the surrounding size, so a base of
            // 16 gives 14.4. Bold and italic from the surrounding style carry over, so code inside
            // a quote stays italic.
            var codeStyle = baseStyle with
            {
                FontFamily = MonospaceFontFamily,
                FontSize = baseStyle.FontSize * 0.9f
            };
            // The text colour also tints the code box background.
            return new CodeFenceBlock(code, codeStyle, maxWidth, baseStyle.Color, spacingAfter);
        }

        private static string GetCodeBlockText(CodeBlock codeBlock)
        {
            // A code block with no lines yields an empty string rather than a blank line.
            if (codeBlock.Lines.Count == 0)
            {
                return string.Empty;
            }

            var sb = new StringBuilder();
            bool isFirstLine = true;
            foreach (StringLine line in codeBlock.Lines.Lines)
            {
                if (!isFirstLine)
                {
                    sb.Append('\n');
                }

                isFirstLine = false;

                sb.Append(line.ToString());
            }

            // Lines are joined with a newline only between them, and trailing newline or
            // carriage-return characters are stripped so the box does not end in empty lines.
            return sb.ToString().TrimEnd('\n', '\r');
        }

        private static IEnumerable<IMarkdownBlock> CreateListBlocks(
            ListBlock list,
            MarkdownStyle style,
            float maxWidth,
            bool wrapText,
            int depth)
        {
            // Nested calls receive the same maxWidth with a deeper depth, so the indent is
            // measured from the list's outer edge rather than subtracted level by level. With
            // maxWidth 300, depth 0 text gets 282 and depth 1 text gets 264.
            float indent = (depth + 1) * ListIndent;
            float contentWidth = Math.Max(0f, maxWidth - indent);
            // Ordered lists start at the parsed start number and count up per item; unordered
            // lists leave the index at 1 and never show it.
            int itemIndex = list.IsOrdered ? GetOrderedListStart(list) : 1;
            // A lazy iterator: nothing is built until the caller enumerates it, which AddRange and
            // the enclosing foreach loops do straight away.
            foreach (ListItemBlock listItem in list.OfType<ListItemBlock>())
            {
                foreach (IMarkdownBlock child in CreateBlocksForListItem(listItem, list, style, maxWidth, wrapText, depth, indent, contentWidth, itemIndex))
                {
                    yield return child;
                }

                if (list.IsOrdered)
                {
                    itemIndex++;
                }
            }
        }

        private static IEnumerable<IMarkdownBlock> CreateBlocksForListItem(
            ListItemBlock listItem,
            ListBlock list,
            MarkdownStyle style,
            float maxWidth,
            bool wrapText,
            int depth,
            float indent,
            float contentWidth,
            int itemIndex)
        {
            // Only the item's first block gets the bullet or number. A nested list that comes
            // first also clears the flag, so a paragraph after it in the same item has no prefix.
            bool isFirstBlockInItem = true;
            foreach (Block itemChild in listItem)
            {
                switch (itemChild)
                {
                    // Paragraphs take the item's indent and prefix rule; nested lists recurse one
                    // level deeper.
                    case ParagraphBlock paragraph when paragraph.Inline != null:
                        yield return CreateParagraphListBlock(paragraph, list, style, contentWidth, wrapText, indent,
                            itemIndex, isFirstBlockInItem);
                        isFirstBlockInItem = false;
                        break;

                    case ListBlock nestedList:
                        foreach (IMarkdownBlock nested in CreateListBlocks(nestedList, style, maxWidth, wrapText, depth + 1))
                        {
                            yield return nested;
                        }
                        isFirstBlockInItem = false;
                        break;

                    // Other item children, such as code blocks or quotes inside an item, produce
                    // nothing.
                    default:
                        break;
                }
            }
        }

        private static IndentedRichTextBlock CreateParagraphListBlock(
            ParagraphBlock paragraph,
            ListBlock list,
            MarkdownStyle style,
            float contentWidth,
            bool wrapText,
            float indent,
            int itemIndex,
            bool isFirstBlockInItem)
        {
            // The prefix is part of the same RichString as the text, so wrapped lines start back
            // at the indent rather than lining up under the text after the marker.
            var richText = BuildRichTextWithPrefix(
                prefix: GetListItemPrefix(list, itemIndex, isFirstBlockInItem),
                inlines: paragraph.Inline,
                style: style,
                maxWidth: contentWidth,
                wrapText: wrapText);
            return new IndentedRichTextBlock(richText, indent, GetListItemSpacing(style.FontSize));
        }

        private static string GetListItemPrefix(ListBlock list, int itemIndex, bool isFirstBlockInItem)
        {
            if (!isFirstBlockInItem)
            {
                return string.Empty;
            }

            // Example: the third item of an ordered list starting at 5 gets "7. ", while unordered
            // items get a bullet followed by a space.
            return list.IsOrdered ? $"{itemIndex}. " : "• ";
        }

        /// <summary>
        /// Creates a rich text block from inline elements.
        /// </summary>
        private static RichTextBlock CreateParagraphBlock(
            ContainerInline? inlines,
            MarkdownStyle style,
            float maxWidth,
            bool wrapText,
            float spacingAfter)
        {
            var richText = BuildRichText(inlines, style, maxWidth, wrapText);
            return new RichTextBlock(richText, spacingAfter);
        }

        private static IMarkdownBlock CreateTableBlock(
            Table table,
            MarkdownStyle baseStyle,
            float maxWidth,
            bool wrapText,
            float spacingAfter)
        {
            // A table with no rows becomes an empty text block with zero spacing after it.
            var rows = table.OfType<TableRow>().ToList();
            if (rows.Count == 0)
            {
                return new RichTextBlock(new RichString(), 0f);
            }

            // The column count comes from the parsed column definitions and falls back to the
            // longest row when there are none; rows shorter than this get empty cells.
            int columnCount = table.ColumnDefinitions.Count;
            if (columnCount == 0)
            {
                columnCount = rows.Max(r => r.Count);
            }

            float[] columnWidths = CalculateColumnWidths(rows, columnCount, baseStyle, maxWidth);

            var rowBlocks = new List<TableLayoutRow>();
            foreach (TableRow row in rows)
            {
                var cellBlocks = new List<RichString>();
                for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                {
                    float columnWidth = columnWidths[columnIndex];
                    ContainerInline? cellInlines = GetCellInlines(row, columnIndex);
                    // Each cell's text width is its column width minus padding on both sides.
                    // Empty or missing cells still get a styled empty RichString, so every row
                    // holds one entry per column.
                    cellBlocks.Add(IsEmptyInlines(cellInlines)
                        ? CreateEmptyRichText(baseStyle, columnWidth - (TableCellPadding * 2f))
                        : BuildRichText(cellInlines, baseStyle, columnWidth - (TableCellPadding * 2f), wrapText));
                }

                // Every row shares the same columnWidths array, so all rows line up.
                rowBlocks.Add(new TableLayoutRow(cellBlocks, columnWidths));
            }

            return new TableBlock(rowBlocks, columnWidths, baseStyle.Color, spacingAfter);
        }

        private static float[] CalculateColumnWidths(
            IReadOnlyList<TableRow> rows,
            int columnCount,
            MarkdownStyle baseStyle,
            float maxWidth)
        {
            // Each column takes the widest single-line measurement of its cells, capped at
            // maxWidth, plus padding on both sides.
            var columnWidths = new float[columnCount];
            foreach (TableRow row in rows)
            {
                for (int columnIndex = 0; columnIndex < columnCount; columnIndex++)
                {
                    ContainerInline? inlines = GetCellInlines(row, columnIndex);
                    // Empty cells add nothing, so a column that is empty in every row keeps width
                    // 0.
                    if (IsEmptyInlines(inlines))
                    {
                        continue;
                    }

                    RichString cellRichText = BuildRichText(inlines, baseStyle, maxWidth, wrapText: false);
                    columnWidths[columnIndex] = Math.Max(
                        columnWidths[columnIndex],
                        cellRichText.MeasuredWidth + (TableCellPadding * 2));
                }
            }

            float totalWidth = columnWidths.Sum();
            // If the columns fit, or nothing was measured, their natural widths are kept.
            if (totalWidth <= maxWidth || totalWidth <= 0)
            {
                return columnWidths;
            }

            // Otherwise every column shrinks by the same factor: widths 100 and 300 in a 200-wide
            // area scale by 0.5 to 50 and 150, and the cells then wrap inside those widths.
            float scale = maxWidth / totalWidth;
            for (int i = 0; i < columnCount; i++)
            {
                columnWidths[i] *= scale;
            }

            return columnWidths;
        }

        private static RichString BuildRichTextWithPrefix(
            string prefix,
            ContainerInline? inlines,
            MarkdownStyle style,
            float maxWidth,
            bool wrapText)
        {
            var richText = CreateStyledRichText(style, maxWidth, wrapText);
            if (!string.IsNullOrEmpty(prefix))
            {
                // The prefix is written in the block's base style without underline, before any
                // inline runs.
                ApplyStyle(richText, style, underline: false);
                richText.Add(prefix);
            }

            if (inlines != null)
            {
                AppendInlines(richText, inlines, style);
            }

            return richText;
        }

        private static RichString BuildRichText(ContainerInline? inlines, MarkdownStyle style, float maxWidth, bool wrapText)
        {
            var richText = CreateStyledRichText(style, maxWidth, wrapText);
            if (inlines != null)
            {
                AppendInlines(richText, inlines, style);
            }

            return richText;
        }

        private static RichString CreateStyledRichText(MarkdownStyle style, float maxWidth, bool wrapText)
        {
            // These settings form the default style for the whole string. Alignment and base
            // direction apply to the paragraph, while ApplyStyle later overrides the per-run
            // attributes.
            var richText = new RichString()
                .FontFamily(style.FontFamily)
                .FontSize(style.FontSize)
                .TextColor(style.Color)
                .Alignment(MapTextAlignment(style.HorizontalAlignment))
                .FontWeight(style.Bold ? 700 : 400)
                .FontItalic(style.Italic)
                .BaseDirection(TextDirection.Auto);

            if (style.IsStroked)
            {
                // Stroked text gets a halo in the colour ChooseBestContrastColor picks between
                // black and white, at alpha 191. The halo width is a tenth of the font size kept
                // within 1 to 4: size 16 gives 1.6, size 8 gives 1 and size 60 gives 4.
                SKColor bestColor = style.Color.ChooseBestContrastColor(
                    SKColors.Black,
                    SKColors.White).WithAlpha(191);
                richText.HaloColor(bestColor)
                    .HaloWidth(Math.Clamp(style.FontSize / 10f, 1f, 4f))
                    .HaloBlur(0f);
            }

            // Negative widths, such as a zero-width table column minus its padding, are clamped to
            // 0.
            richText.MaxWidth = Math.Max(0f, maxWidth);
            if (!wrapText)
            {
                // Without wrapping the string is limited to a single line.
                richText.MaxLines = 1;
            }

            return richText;
        }

        private static RichString CreateEmptyRichText(MarkdownStyle style, float maxWidth)
        {
            // Empty cells wrap whatever wrapText says; the result holds no text, only the base
            // style.
            return CreateStyledRichText(style, maxWidth, wrapText: true);
        }

        private static void AppendInlines(RichString richText, ContainerInline? container, MarkdownStyle style)
        {
            // Walks sibling inlines in order and recurses into containers with a derived style.
            // MarkdownStyle is a record struct, so each with-expression is a copy and the caller's
            // style is unchanged when the recursion returns.
            for (Inline? inline = container?.FirstChild; inline != null; inline = inline.NextSibling)
            {
                switch (inline)
                {
                    case LiteralInline literal:
                        AppendLiteralText(richText, literal.Content.ToString(), style);
                        break;
                    // Tilde emphasis is matched before general emphasis and adds strikethrough
                    // only.
                    case EmphasisInline emphasis when emphasis.DelimiterChar == '~':
                        AppendInlines(richText, emphasis, style with { Strikethrough = true });
                        break;
                    case EmphasisInline emphasis:
                        // Two or more delimiters add bold and an odd count adds italic, so ** is
                        // bold, * is italic and *** is both. Flags are OR-ed with the incoming
                        // style, so nesting can add emphasis but never remove it.
                        var nextStyle = style with
                        {
                            Bold = style.Bold || emphasis.DelimiterCount >= 2,
                            Italic = style.Italic || (emphasis.DelimiterCount % 2) == 1
                        };
                        AppendInlines(richText, emphasis, nextStyle);
                        break;
                    case LinkInline link:
                        // Only the link text is rendered, underlined; the link target itself is
                        // not shown.
                        AppendInlines(richText, link, style with { Underline = true });
                        break;
                    case LineBreakInline:
                        // The newline is added in the current style so its run matches the
                        // surrounding text.
                        ApplyStyle(richText, style, style.Underline);
                        richText.Add("\n");
                        break;
                    // Raw inline HTML is dropped.
                    case HtmlInline:
                        break;
                    case CodeInline code:
                        // Inline code switches to the monospace family at the current size and is
                        // never underlined, even inside a link; bold, italic and strikethrough
                        // carry over.
                        MarkdownStyle codeStyle = style with { FontFamily = MonospaceFontFamily };
                        ApplyStyle(richText, codeStyle, underline: false);
                        richText.Add(code.Content.ToString());
                        break;
                    case HtmlEntityInline entity:
                        // Entities are written out as their decoded text.
                        AppendLiteralText(richText, entity.Transcoded.ToString(), style);
                        break;
                    // Any other inline type adds nothing.
                    default:
                        break;
                }
            }
        }

        private static void AppendLiteralText(RichString richText, string text, MarkdownStyle style)
        {
            // Empty literals are skipped so no empty styled run is added.
            if (text.Length == 0)
            {
                return;
            }

            ApplyStyle(richText, style, style.Underline);
            richText.Add(text);
        }

        private static int GetOrderedListStart(ListBlock list)
        {
            // OrderedStart is read as text; anything that does not parse as an int, including
            // null, falls back to 1, and so does any exception raised while reading it.
            try
            {
                string? startText = list.OrderedStart?.ToString();
                return int.TryParse((startText ?? string.Empty).Trim(), out int start) ? start : 1;
            }
            catch
            {
                return 1;
            }
        }

        /// <summary>
        /// Applies the <see cref="MarkdownStyle"/> to a run of rich text.
        /// </summary>
        private static void ApplyStyle(RichString richText, MarkdownStyle style, bool underline)
        {
            // RichString styling applies to text added after it, so this must run before every
            // Add. Underline and strikethrough are set explicitly each time so they do not carry
            // over from a previous run.
            richText.FontFamily(style.FontFamily)
                .FontSize(style.FontSize)
                .TextColor(style.Color)
                .FontWeight(style.Bold ? 700 : 400)
                .FontItalic(style.Italic);
            richText.Underline(underline ? UnderlineStyle.Solid : UnderlineStyle.None);
            richText.StrikeThrough(style.Strikethrough ? StrikeThroughStyle.Solid : StrikeThroughStyle.None);
        }

        private static ContainerInline? GetCellInlines(TableRow row, int columnIndex)
        {
            // Missing columns in a short row, or an entry that is not a TableCell, read as empty.
            if (columnIndex >= row.Count || row[columnIndex] is not TableCell cell)
            {
                return EmptyCellInlines;
            }

            // Only the first paragraph in a cell is used; any other cell content is ignored.
            foreach (Block child in cell)
            {
                if (child is ParagraphBlock paragraph)
                {
                    return paragraph.Inline ?? EmptyCellInlines;
                }
            }

            return EmptyCellInlines;
        }

        private static bool IsEmptyInlines(ContainerInline? inlines)
        {
            return inlines?.FirstChild == null;
        }

        /// <summary>
        /// Heading font-size scale factors (relative to base font size).
        /// </summary>
        private static float GetHeadingScale(int level) => level switch
        {
            1 => 2.0f,
            2 => 1.5f,
            3 => 1.25f,
            _ => 1.1f
        };

        /// <summary>
        /// SKTextAlign is aliased as HorizontalAlignment here; Left and any other value map to left
        /// alignment.
        /// </summary>
        private static TextAlignment MapTextAlignment(HorizontalAlignment alignment)
            => alignment switch
            {
                HorizontalAlignment.Center => TextAlignment.Center,
                HorizontalAlignment.Right => TextAlignment.Right,
                _ => TextAlignment.Left
            };

        /// <summary>
        /// Total height of a stack of blocks including inter-block spacing between adjacent blocks.
        /// </summary>
        private static float CalculateStackHeight(IReadOnlyList<IMarkdownBlock> blocks)
        {
            // Spacing after the last block is not counted: heights 20 and 30 with gaps 12 and 8
            // give 20 + 30 + 12 = 62.
            if (blocks.Count == 0)
            {
                return 0f;
            }

            float height = blocks.Sum(b => b.Height);
            for (int i = 0; i < blocks.Count - 1; i++)
            {
                height += blocks[i].SpacingAfter;
            }

            return height;
        }

        /// <summary>
        /// Every drawable piece follows this contract. Height and Width are the block's own size
        /// without its trailing gap, SpacingAfter is added by the container only when another block
        /// follows, and Paint draws with origin as the top-left corner.
        /// </summary>
        internal interface IMarkdownBlock
        {
            float Height { get; }
            float Width { get; }
            float SpacingAfter { get; }

            void Paint(SKCanvas canvas, SKPoint origin);
        }

        /// <summary>
        /// Plain text block whose size is whatever RichTextKit measures for the string at its max
        /// width.
        /// </summary>
        private sealed class RichTextBlock : IMarkdownBlock
        {
            private readonly RichString _richText;

            public RichTextBlock(RichString richText, float spacingAfter = 0f)
            {
                _richText = richText;
                SpacingAfter = spacingAfter;
            }

            public float Height => _richText.MeasuredHeight;
            public float Width => _richText.MeasuredWidth;
            public float SpacingAfter { get; }
            public void Paint(SKCanvas canvas, SKPoint origin) => _richText.Paint(canvas, origin);
        }

        /// <summary>
        /// Takes up vertical space only; it has no width, no trailing gap and draws nothing.
        /// </summary>
        private sealed class ParagraphSpacerBlock : IMarkdownBlock
        {
            private readonly float _height;

            public ParagraphSpacerBlock(float height)
            {
                _height = height;
            }

            public float Height => _height;
            public float Width => 0f;
            public float SpacingAfter => 0f;
            public void Paint(SKCanvas canvas, SKPoint origin)
            {
                // Empty vertical spacing block.
            }
        }

        /// <summary>
        /// List text shifted right by the indent for painting; the indent also counts in Width, so
        /// the layout's measured width includes it.
        /// </summary>
        private sealed class IndentedRichTextBlock : IMarkdownBlock
        {
            private readonly RichString _richText;
            private readonly float _indent;

            public IndentedRichTextBlock(RichString richText, float indent, float spacingAfter = 0f)
            {
                _richText = richText;
                _indent = indent;
                SpacingAfter = spacingAfter;
            }

            public float Height => _richText.MeasuredHeight;
            public float Width => _richText.MeasuredWidth + _indent;
            public float SpacingAfter { get; }
            public void Paint(SKCanvas canvas, SKPoint origin)
            {
                _richText.Paint(canvas, new SKPoint(origin.X + _indent, origin.Y));
            }
        }

        private sealed class HorizontalRuleBlock : IMarkdownBlock
        {
            private readonly float _width;
            private readonly SKColor _color;

            public HorizontalRuleBlock(float width, SKColor color, float spacingAfter = 0f)
            {
                _width = width;
                _color = color;
                SpacingAfter = spacingAfter;
            }

            public float Height => HorizontalRuleHeight;
            public float Width => _width;
            public float SpacingAfter { get; }
            public void Paint(SKCanvas canvas, SKPoint origin)
            {
                using var paint = new SKPaint
                {
                    Color = _color.WithAlpha(160),
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 1,
                    IsAntialias = true
                };

                // The line sits at half the fixed height, 5 units below the block's top.
                float y = origin.Y + (Height / 2);
                canvas.DrawLine(origin.X, y, origin.X + _width, y, paint);
            }
        }

        /// <summary>
        /// Stacks its inner blocks the way the layout does, shifted right by the indent, with a
        /// vertical bar covering the full stack height.
        /// </summary>
        private sealed class BlockquoteBlock : IMarkdownBlock
        {
            private readonly IReadOnlyList<IMarkdownBlock> _innerBlocks;
            private readonly float _indent;
            private readonly SKColor _color;

            public BlockquoteBlock(IReadOnlyList<IMarkdownBlock> innerBlocks, float indent, SKColor color, float spacingAfter = 0f)
            {
                _innerBlocks = innerBlocks;
                _indent = indent;
                _color = color;
                SpacingAfter = spacingAfter;
            }

            /// <summary>
            /// Height is recomputed from the inner blocks on every access.
            /// </summary>
            public float Height => CalculateStackHeight(_innerBlocks);
            public float Width => _innerBlocks.Count > 0 ? _indent + _innerBlocks.Max(b => b.Width) : 0f;
            public float SpacingAfter { get; }
            public void Paint(SKCanvas canvas, SKPoint origin)
            {
                // An empty quote draws nothing, though its SpacingAfter still counts when another
                // block follows it.
                if (_innerBlocks.Count == 0)
                {
                    return;
                }

                using (var bar = new SKPaint
                {
                    Color = _color.WithAlpha(128),
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = QuoteBorderWidth,
                    IsAntialias = true
                })
                {
                    // The 1.5 offset centres the 3-wide stroke, so the bar covers x to x+3 of the
                    // indent margin.
                    canvas.DrawLine(origin.X + 1.5f, origin.Y, origin.X + 1.5f,
                        origin.Y + Height, bar);
                }

                float y = origin.Y;
                for (int i = 0; i < _innerBlocks.Count; i++)
                {
                    IMarkdownBlock block = _innerBlocks[i];
                    block.Paint(canvas, new SKPoint(origin.X + _indent, y));
                    y += block.Height;
                    if (i < _innerBlocks.Count - 1)
                    {
                        y += block.SpacingAfter;
                    }
                }
            }
        }

        /// <summary>
        /// Monospace text on a tinted rectangle with a 4-unit inset on each side, hence the 8 added
        /// to the measured size.
        /// </summary>
        private sealed class CodeFenceBlock : IMarkdownBlock
        {
            private readonly RichString _richText;
            private readonly float _maxWidth;
            private readonly SKColor _backgroundColor;

            public CodeFenceBlock(string text, MarkdownStyle style, float maxWidth,
                SKColor backgroundColor, float spacingAfter = 0f)
            {
                _maxWidth = maxWidth;
                _backgroundColor = backgroundColor;
                _richText = BuildCodeRichText(text, style, _maxWidth);
                SpacingAfter = spacingAfter;
            }

            public float Height => _richText.MeasuredHeight + 8f;
            /// <summary>
            /// Width is capped at maxWidth so the background never goes past the available width.
            /// </summary>
            public float Width => Math.Min(_maxWidth, _richText.MeasuredWidth + 8f);
            public float SpacingAfter { get; }
            public void Paint(SKCanvas canvas, SKPoint origin)
            {
                var area = new SKRect(origin.X, origin.Y, origin.X + Width, origin.Y + Height);
                using (var bg = new SKPaint
                {
                    Color = _backgroundColor.WithAlpha(48),
                    Style = SKPaintStyle.Fill,
                    IsAntialias = true
                })
                {
                    canvas.DrawRect(area, bg);
                }

                _richText.Paint(canvas, new SKPoint(origin.X + 4f, origin.Y + 4f));
            }

            private static RichString BuildCodeRichText(string text, MarkdownStyle style, float maxWidth)
            {
                var richText = new RichString()
                    .FontFamily(style.FontFamily)
                    .FontSize(style.FontSize)
                    .TextColor(style.Color)
                    .Alignment(TextAlignment.Left)
                    .FontWeight(style.Bold ? 700 : 400)
                    .FontItalic(style.Italic)
                    .BaseDirection(TextDirection.Auto);
                // The text gets maxWidth minus both insets and always wraps, since MaxLines is
                // never set here, whatever wrapText the caller chose.
                richText.MaxWidth = Math.Max(0f, maxWidth - 8);
                richText.Add(text ?? string.Empty);

                return richText;
            }
        }

        /// <summary>
        /// Draws rows top to bottom, framing each row with a horizontal line at its top and its
        /// bottom, so each line between two rows is drawn twice at the same y.
        /// </summary>
        private sealed class TableBlock : IMarkdownBlock
        {
            private readonly IReadOnlyList<TableLayoutRow> _rows;
            private readonly IReadOnlyList<float> _columnWidths;
            private readonly SKColor _borderColor;

            public TableBlock(IReadOnlyList<TableLayoutRow> rows, IReadOnlyList<float> columnWidths, SKColor borderColor, float spacingAfter = 0f)
            {
                _rows = rows;
                _columnWidths = columnWidths;
                _borderColor = borderColor;
                SpacingAfter = spacingAfter;
            }

            /// <summary>
            /// Height adds the row heights with no extra gap between rows; width is the sum of the
            /// column widths.
            /// </summary>
            public float Height => _rows.Sum(r => r.Height);
            public float Width => _columnWidths.Sum();
            public float SpacingAfter { get; }
            public void Paint(SKCanvas canvas, SKPoint origin)
            {
                using var borderPaint = new SKPaint
                {
                    Color = _borderColor.WithAlpha(160),
                    Style = SKPaintStyle.Stroke,
                    StrokeWidth = 1,
                    IsAntialias = true
                };

                float y = origin.Y;
                float width = _columnWidths.Sum();
                foreach (TableLayoutRow row in _rows)
                {
                    canvas.DrawLine(origin.X, y, origin.X + width, y, borderPaint);
                    row.Paint(canvas, new SKPoint(origin.X, y), borderPaint);
                    y += row.Height;
                    canvas.DrawLine(origin.X, y, origin.X + width, y, borderPaint);
                }
            }
        }

        /// <summary>
        /// One table row: a RichString per column, painted inside the padding, with vertical border
        /// lines at the left edge and after each column.
        /// </summary>
        private sealed class TableLayoutRow
        {
            private readonly IReadOnlyList<RichString> _cells;
            private readonly IReadOnlyList<float> _columnWidths;

            public TableLayoutRow(IReadOnlyList<RichString> cells, IReadOnlyList<float> columnWidths)
            {
                _cells = cells;
                _columnWidths = columnWidths;
            }

            /// <summary>
            /// Row height is the tallest cell plus padding above and below, so a cell 20 high gives
            /// a row of 28.
            /// </summary>
            public float Height => (_cells.Count == 0 ? 0 : _cells.Max(c => c.MeasuredHeight)) + (TableCellPadding * 2);
            public void Paint(SKCanvas canvas, SKPoint origin, SKPaint borderPaint)
            {
                float x = origin.X;
                canvas.DrawLine(x, origin.Y, x, origin.Y + Height, borderPaint);
                for (int i = 0; i < _cells.Count; i++)
                {
                    _cells[i].Paint(canvas, new SKPoint(x + TableCellPadding, origin.Y + TableCellPadding));
                    // Advances by the column width, not the cell's measured width, so borders line
                    // up across rows.
                    x += _columnWidths[i];
                    canvas.DrawLine(x, origin.Y, x, origin.Y + Height, borderPaint);
                }
            }
        }

        /// <summary>
        /// Fully-measured, immutable result of laying out a markdown string. Produced by
        /// <see cref="CreateLayout"/>; carries its single-pass markdown parsing and all derived
        /// metrics, so the element caches one of these instead of re-parsing per access.
        /// </summary>
        public sealed class MarkdownLayout
        {
            private readonly IReadOnlyList<IMarkdownBlock> _blocks;
            private readonly float _maxWidth;
            private readonly bool _canTruncate;

            private MarkdownLayout(IReadOnlyList<IMarkdownBlock> blocks, float maxWidth, bool canTruncate)
            {
                _blocks = blocks;
                _maxWidth = maxWidth;
                _canTruncate = canTruncate;
            }

            internal static MarkdownLayout FromBlocks(IReadOnlyList<IMarkdownBlock> blocks, float maxWidth, bool canTruncate)
                => new MarkdownLayout(blocks, maxWidth, canTruncate);

            /// <summary>
            /// Never wider than maxWidth, even if a block measures wider.
            /// </summary>
            public float MeasuredWidth
                => _blocks.Count > 0 ? Math.Min(_maxWidth, _blocks.Max(b => b.Width)) : 0f;

            /// <summary>
            /// Stays at float.MaxValue until TrimToHeight is called, so an untrimmed layout reports
            /// its full stack height.
            /// </summary>
            private float _maxHeight = float.MaxValue;

            public float MeasuredHeight => Math.Min(CalculateStackHeight(_blocks), _maxHeight);

            public void TrimToHeight(float maxHeight)
            {
                // Only stores the cap; MeasuredHeight and Paint read it on each call, and no block
                // is removed.
                _maxHeight = maxHeight;
            }

            public void Paint(SKCanvas canvas, SKPoint origin)
            {
                float y = origin.Y;
                float remainingHeight = _maxHeight;
                // With truncation on, painting stops only before a block, once the used height has
                // reached the cap; a block that starts inside the cap is drawn whole, even past
                // it. Example: with cap 40, a 30-high block with gap 12 leaves -2, so the next
                // block is skipped. With cap 50, 8 remains, so the next block paints in full.
                for (int i = 0; i < _blocks.Count; i++)
                {
                    if (_canTruncate && remainingHeight <= 0f)
                    {
                        break;
                    }

                    IMarkdownBlock block = _blocks[i];
                    block.Paint(canvas, new SKPoint(origin.X, y));
                    y += block.Height;
                    remainingHeight -= block.Height;

                    if (i < _blocks.Count - 1)
                    {
                        y += block.SpacingAfter;
                        remainingHeight -= block.SpacingAfter;
                    }
                }
            }
        }

        /// <summary>
        /// Style value passed down the inline tree; with-expressions make modified copies, so a
        /// child's style never affects its siblings or parents.
        /// </summary>
        private readonly record struct MarkdownStyle(
            string FontFamily,
            float FontSize,
            SKColor Color,
            bool Bold,
            bool Italic,
            bool Underline,
            bool Strikethrough,
            bool IsStroked,
            HorizontalAlignment HorizontalAlignment);
    }
}
