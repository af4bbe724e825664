// Stand-in for QuestPDF's document generation (QuestPDF is not served here): pages are laid out,
// broken where the content no longer fits (between the items of a column and the rows of a table,
// whose header and footer repeat on each page), then drawn into a SkiaSharp PDF document or into
// PNG images.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using QuestPDF.Drawing;
using QuestPDF.Elements;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Fluent
{
    public static class GenerateExtensions
    {
        public static void GeneratePdf(this IDocument document, string filePath)
        {
            using var stream = File.Create(filePath);
            document.GeneratePdf(stream);
        }

        public static byte[] GeneratePdf(this IDocument document)
        {
            using var stream = new MemoryStream();
            document.GeneratePdf(stream);
            return stream.ToArray();
        }

        public static void GeneratePdf(this IDocument document, Stream stream)
        {
            var metadata = document.GetMetadata() ?? DocumentMetadata.Default;
            var pdfMetadata = new SKDocumentPdfMetadata { Title = metadata.Title ?? "", Author = metadata.Author ?? "", Creator = metadata.Creator ?? "" };
            using var pdf = SKDocument.CreatePdf(stream, pdfMetadata);
            var pages = Layout(document);
            for (var n = 0; n < pages.Count; n++)
            {
                var canvas = pdf.BeginPage(pages[n].Descriptor.PageSize.Width, pages[n].Descriptor.PageSize.Height);
                Draw(canvas, pages[n], n + 1, pages.Count);
                pdf.EndPage();
            }
            pdf.Close();
        }

        /// <summary>One PNG per page, at the metadata's raster resolution.</summary>
        public static IEnumerable<byte[]> GenerateImages(this IDocument document)
        {
            var scale = (document.GetMetadata() ?? DocumentMetadata.Default).RasterDpi / 72f;
            var pages = Layout(document);
            for (var n = 0; n < pages.Count; n++)
            {
                var size = pages[n].Descriptor.PageSize;
                using var surface = SKSurface.Create(new SKImageInfo((int)(size.Width * scale), (int)(size.Height * scale)));
                surface.Canvas.Scale(scale);
                Draw(surface.Canvas, pages[n], n + 1, pages.Count);
                using var image = surface.Snapshot();
                using var data = image.Encode(SKEncodedImageFormat.Png, 100);
                yield return data.ToArray();
            }
        }

        private sealed class Block
        {
            public float Height, SpaceBefore;
            public Element Element;
            public TableElement Table;
            public (float height, List<TableCell> cells) Row;
        }

        private sealed class PhysicalPage
        {
            public PageDescriptor Descriptor;
            public LayoutContext Context;
            public readonly List<Block> Blocks = new();
        }

        private static LayoutContext ContextOf(PageDescriptor page) =>
            new LayoutContext().With(page.Style(TextStyle.Default).Over(new LayoutContext().Style));

        private static List<PhysicalPage> Layout(IDocument document)
        {
            var container = new DocumentContainer();
            document.Compose(container);
            var pages = new List<PhysicalPage>();
            foreach (var descriptor in container.Pages)
            {
                var context = ContextOf(descriptor);
                var width = descriptor.PageSize.Width - 2 * descriptor.MarginPoints;
                var available = descriptor.PageSize.Height - 2 * descriptor.MarginPoints
                    - descriptor.HeaderSlot.Measure(width, context) - descriptor.FooterSlot.Measure(width, context);

                var page = new PhysicalPage { Descriptor = descriptor, Context = context };
                pages.Add(page);
                var used = 0f;
                foreach (var block in Blocks(descriptor.ContentSlot, width, context))
                {
                    var extra = 0f;
                    if (block.Table != null && !page.Blocks.Any(b => b.Table == block.Table))
                        extra = TableEdges(block.Table, width, context);
                    var needed = (page.Blocks.Count > 0 ? block.SpaceBefore : 0) + block.Height + extra;
                    // A block that does not fit even on an empty page is still put on one, because
                    // a new page is started only when the current page already holds a block.
                    // QuestPDF instead throws a DocumentLayoutException for content that can never
                    // fit.
                    if (page.Blocks.Count > 0 && used + needed > available)
                    {
                        page = new PhysicalPage { Descriptor = descriptor, Context = context };
                        pages.Add(page);
                        used = 0;
                        if (block.Table != null) extra = TableEdges(block.Table, width, context);
                        needed = block.Height + extra;
                    }
                    page.Blocks.Add(block);
                    used += needed;
                }
            }
            return pages;
        }

        private static float TableEdges(TableElement table, float width, LayoutContext context) =>
            table.Rows(table.HeaderCells, width, context).Sum(r => r.height) + table.Rows(table.FooterCells, width, context).Sum(r => r.height);

        /// <summary>The units a page break may fall between: the items of a column, and the body rows of a table.</summary>
        private static IEnumerable<Block> Blocks(Container slot, float width, LayoutContext context)
        {
            var child = slot.Child;
            if (child is ColumnElement column)
            {
                for (var n = 0; n < column.Items.Count; n++)
                {
                    var spacing = n > 0 ? column.Spacing : 0;
                    var first = true;
                    foreach (var block in Blocks(column.Items[n], width, context))
                    {
                        if (first) block.SpaceBefore = spacing;
                        first = false;
                        yield return block;
                    }
                }
            }
            else if (child is TableElement table)
            {
                foreach (var row in table.Rows(table.BodyCells, width, context))
                    yield return new Block { Height = row.height, Table = table, Row = row };
                if (table.BodyCells.Count == 0)
                    yield return new Block { Height = 0, Table = table, Row = (0, new List<TableCell>()) };
            }
            else if (child != null)
            {
                // Any element other than a column or table directly in the slot becomes one block
                // that is never split. This includes a column or table wrapped in another element.
                // The block is placed whole on a single page, whereas QuestPDF carries text and
                // nested columns over to the following pages.
                yield return new Block { Height = child.Measure(width, context), Element = child };
            }
        }

        private static void Draw(SKCanvas canvas, PhysicalPage page, int number, int total)
        {
            var d = page.Descriptor;
            var context = page.Context;
            context.PageNumber = number;
            context.TotalPages = total;
            canvas.Clear(LayoutContext.Color(d.Color, SKColors.White));

            var left = d.MarginPoints;
            var width = d.PageSize.Width - 2 * d.MarginPoints;
            var headerHeight = d.HeaderSlot.Measure(width, context);
            var footerHeight = d.FooterSlot.Measure(width, context);
            d.HeaderSlot.Draw(canvas, SKRect.Create(left, d.MarginPoints, width, headerHeight), context);
            d.FooterSlot.Draw(canvas, SKRect.Create(left, d.PageSize.Height - d.MarginPoints - footerHeight, width, footerHeight), context);

            var y = d.MarginPoints + headerHeight;
            for (var n = 0; n < page.Blocks.Count; n++)
            {
                var block = page.Blocks[n];
                if (n > 0) y += block.SpaceBefore;
                if (block.Table == null)
                {
                    block.Element.Draw(canvas, SKRect.Create(left, y, width, block.Height), context);
                    y += block.Height;
                    continue;
                }
                var table = block.Table;
                var startsHere = n == 0 || page.Blocks[n - 1].Table != table;
                var endsHere = n == page.Blocks.Count - 1 || page.Blocks[n + 1].Table != table;
                if (startsHere)
                    foreach (var row in table.Rows(table.HeaderCells, width, context)) { table.DrawRow(canvas, left, y, width, row, context); y += row.height; }
                table.DrawRow(canvas, left, y, width, block.Row, context);
                y += block.Height;
                if (endsHere)
                    foreach (var row in table.Rows(table.FooterCells, width, context)) { table.DrawRow(canvas, left, y, width, row, context); y += row.height; }
            }
        }
    }
}
