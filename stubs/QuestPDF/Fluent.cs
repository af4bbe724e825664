// Stand-in for QuestPDF's fluent API (QuestPDF is not served here): the descriptors and extension
// methods the reporting code calls; each call adds an element of Elements.cs to the layout.
using System;
using System.Collections.Generic;
using QuestPDF.Elements;
using QuestPDF.Elements.Table;
using QuestPDF.Helpers;
using QuestPDF.Infrastructure;
using SkiaSharp;

namespace QuestPDF.Fluent
{
    public delegate void DrawOnCanvas(SKCanvas canvas, Size availableSpace);

    public class PageDescriptor
    {
        internal PageSize PageSize = PageSizes.A4;
        internal string Color = Colors.White;
        internal float MarginPoints;
        internal Func<TextStyle, TextStyle> Style = s => s;
        internal readonly Container HeaderSlot = new(), ContentSlot = new(), FooterSlot = new();

        public void Size(PageSize pageSize) => PageSize = pageSize;
        public void PageColor(string color) => Color = color;
        public void Margin(float value, Unit unit = Unit.Point) => MarginPoints = value.ToPoints(unit);
        public void DefaultTextStyle(Func<TextStyle, TextStyle> style) => Style = style;
        public void DefaultTextStyle(TextStyle style) => Style = _ => style;
        public IContainer Header() => HeaderSlot;
        public IContainer Content() => ContentSlot;
        public IContainer Footer() => FooterSlot;
    }

    internal sealed class DocumentContainer : IDocumentContainer
    {
        public readonly List<PageDescriptor> Pages = new();
    }

    public static class PageExtensions
    {
        public static IDocumentContainer Page(this IDocumentContainer container, Action<PageDescriptor> handler)
        {
            var page = new PageDescriptor();
            handler(page);
            ((DocumentContainer)container).Pages.Add(page);
            return container;
        }
    }

    public class TableColumnsDefinitionDescriptor
    {
        internal TableElement Table;
        public void RelativeColumn(float size = 1) => Table.Columns.Add((null, size));
        public void ConstantColumn(float size, Unit unit = Unit.Point) => Table.Columns.Add((size.ToPoints(unit), 0));
    }

    public class TableCellDescriptor
    {
        internal List<TableCell> Cells;
        public ITableCellContainer Cell()
        {
            var cell = new TableCell();
            Cells.Add(cell);
            return cell;
        }
    }

    public class TableDescriptor
    {
        internal TableElement Table;
        public void ColumnsDefinition(Action<TableColumnsDefinitionDescriptor> handler) => handler(new TableColumnsDefinitionDescriptor { Table = Table });
        public void Header(Action<TableCellDescriptor> handler) => handler(new TableCellDescriptor { Cells = Table.HeaderCells });
        public void Footer(Action<TableCellDescriptor> handler) => handler(new TableCellDescriptor { Cells = Table.FooterCells });
        public ITableCellContainer Cell() => new TableCellDescriptor { Cells = Table.BodyCells }.Cell();
    }

    public class RowDescriptor
    {
        internal RowElement Row;
        public void Spacing(float value, Unit unit = Unit.Point) => Row.Spacing = value.ToPoints(unit);
        public IContainer RelativeItem(float size = 1) => Add(null, size);
        public IContainer ConstantItem(float size, Unit unit = Unit.Point) => Add(size.ToPoints(unit), 0);
        private IContainer Add(float? constant, float relative)
        {
            var item = new Container();
            Row.Items.Add((constant, relative, item));
            return item;
        }
    }

    public class ColumnDescriptor
    {
        internal ColumnElement Column;
        public void Spacing(float value, Unit unit = Unit.Point) => Column.Spacing = value.ToPoints(unit);
        public IContainer Item()
        {
            var item = new Container();
            Column.Items.Add(item);
            return item;
        }
    }

    public class TextSpanDescriptor
    {
        internal Span Span;
        public TextSpanDescriptor FontSize(float value) { Span.Style = Span.Style.FontSize(value); return this; }
        public TextSpanDescriptor FontFamily(string value) { Span.Style = Span.Style.FontFamily(value); return this; }
        public TextSpanDescriptor FontColor(string value) { Span.Style = Span.Style.FontColor(value); return this; }
        public TextSpanDescriptor Bold(bool value = true) { Span.Style = Span.Style.Bold(value); return this; }
        public TextSpanDescriptor Style(TextStyle style) { Span.Style = style.Over(Span.Style); return this; }
    }

    public class TextDescriptor
    {
        internal TextBlock Block;
        public TextSpanDescriptor Span(string text) => Add(SpanKind.Text, text);
        public TextSpanDescriptor CurrentPageNumber() => Add(SpanKind.PageNumber, null);
        public TextSpanDescriptor TotalPages() => Add(SpanKind.TotalPages, null);
        private TextSpanDescriptor Add(SpanKind kind, string text)
        {
            var span = new Span { Kind = kind, Text = text };
            Block.Spans.Add(span);
            return new TextSpanDescriptor { Span = span };
        }
    }

    public static class TextStyleExtensions
    {
    }

    public static class ElementExtensions
    {
        /// <summary>Sets the child, or goes on with the slot itself when it is an empty element of the same kind (so chained border or padding calls add up).</summary>
        private static T Wrap<T>(IContainer container, Func<T> create) where T : Container
        {
            if (container is T same && same.Child == null && same.GetType() == typeof(T)) return same;
            var element = create();
            container.Child = element;
            return element;
        }

        private static T Leaf<T>(IContainer container, T element) where T : Element
        {
            container.Child = element;
            return element;
        }

        public static IContainer Element(this IContainer container, Func<IContainer, IContainer> handler) => handler(container);

        /// <summary>
        /// A second Padding call in a chain sets the same element again, so Padding(5).Padding(5)
        /// gives 5 points a side here; QuestPDF nests two paddings and gives 10.
        /// </summary>
        public static IContainer Padding(this IContainer c, float value, Unit unit = Unit.Point) { var p = Wrap(c, () => new Padding()); p.Left = p.Top = p.Right = p.Bottom = value.ToPoints(unit); return p; }
        public static IContainer PaddingLeft(this IContainer c, float value, Unit unit = Unit.Point) { var p = Wrap(c, () => new Padding()); p.Left = value.ToPoints(unit); return p; }
        public static IContainer PaddingRight(this IContainer c, float value, Unit unit = Unit.Point) { var p = Wrap(c, () => new Padding()); p.Right = value.ToPoints(unit); return p; }
        public static IContainer PaddingTop(this IContainer c, float value, Unit unit = Unit.Point) { var p = Wrap(c, () => new Padding()); p.Top = value.ToPoints(unit); return p; }
        public static IContainer PaddingBottom(this IContainer c, float value, Unit unit = Unit.Point) { var p = Wrap(c, () => new Padding()); p.Bottom = value.ToPoints(unit); return p; }

        public static IContainer Border(this IContainer c, float value, Unit unit = Unit.Point) { var b = Wrap(c, () => new Border()); b.Left = b.Top = b.Right = b.Bottom = value.ToPoints(unit); return b; }
        public static IContainer BorderLeft(this IContainer c, float value, Unit unit = Unit.Point) { var b = Wrap(c, () => new Border()); b.Left = value.ToPoints(unit); return b; }
        public static IContainer BorderRight(this IContainer c, float value, Unit unit = Unit.Point) { var b = Wrap(c, () => new Border()); b.Right = value.ToPoints(unit); return b; }
        public static IContainer BorderTop(this IContainer c, float value, Unit unit = Unit.Point) { var b = Wrap(c, () => new Border()); b.Top = value.ToPoints(unit); return b; }
        public static IContainer BorderBottom(this IContainer c, float value, Unit unit = Unit.Point) { var b = Wrap(c, () => new Border()); b.Bottom = value.ToPoints(unit); return b; }
        public static IContainer BorderColor(this IContainer c, string color) { var b = Wrap(c, () => new Border()); b.Color = color; return b; }

        public static IContainer Background(this IContainer c, string color) { var b = Wrap(c, () => new Background()); b.Color = color; return b; }

        public static IContainer AlignLeft(this IContainer c) { var a = Wrap(c, () => new Alignment()); a.Horizontal = HorizontalAlignment.Left; return a; }
        public static IContainer AlignCenter(this IContainer c) { var a = Wrap(c, () => new Alignment()); a.Horizontal = HorizontalAlignment.Center; return a; }
        public static IContainer AlignRight(this IContainer c) { var a = Wrap(c, () => new Alignment()); a.Horizontal = HorizontalAlignment.Right; return a; }
        public static IContainer AlignTop(this IContainer c) { var a = Wrap(c, () => new Alignment()); a.Middle = a.Bottom = false; return a; }
        public static IContainer AlignMiddle(this IContainer c) { var a = Wrap(c, () => new Alignment()); a.Middle = true; a.Bottom = false; return a; }
        public static IContainer AlignBottom(this IContainer c) { var a = Wrap(c, () => new Alignment()); a.Bottom = true; a.Middle = false; return a; }

        public static IContainer Width(this IContainer c, float value, Unit unit = Unit.Point) { var k = Wrap(c, () => new Constrained()); k.Width = value.ToPoints(unit); return k; }
        public static IContainer MaxHeight(this IContainer c, float value, Unit unit = Unit.Point) { var k = Wrap(c, () => new Constrained()); k.MaxHeight = value.ToPoints(unit); return k; }

        public static IContainer RotateLeft(this IContainer c) => Wrap(c, () => new RotateLeft());
        public static IContainer Rotate(this IContainer c, float degrees) { var t = new Transform { Degrees = degrees }; c.Child = t; return t; }
        public static IContainer TranslateX(this IContainer c, float value, Unit unit = Unit.Point) { var t = new Transform { OffsetX = value.ToPoints(unit) }; c.Child = t; return t; }
        public static IContainer TranslateY(this IContainer c, float value, Unit unit = Unit.Point) { var t = new Transform { OffsetY = value.ToPoints(unit) }; c.Child = t; return t; }

        /// <summary>Cells here never break across pages, so this only marks the place.</summary>
        public static IContainer StopPaging(this IContainer c) => Wrap(c, () => new Container());

        public static IContainer DefaultTextStyle(this IContainer c, Func<TextStyle, TextStyle> style) { var s = new StyleScope { Style = style }; c.Child = s; return s; }

        public static void Table(this IContainer c, Action<TableDescriptor> handler) => handler(new TableDescriptor { Table = Leaf(c, new TableElement()) });
        public static void Row(this IContainer c, Action<RowDescriptor> handler) => handler(new RowDescriptor { Row = Leaf(c, new RowElement()) });
        public static void Column(this IContainer c, Action<ColumnDescriptor> handler) => handler(new ColumnDescriptor { Column = Leaf(c, new ColumnElement()) });

        public static ITableCellContainer Row(this ITableCellContainer cell, uint value) { ((TableCell)cell).RowIndex = value; return cell; }
        public static ITableCellContainer Column(this ITableCellContainer cell, uint value) { ((TableCell)cell).ColumnIndex = value; return cell; }
        public static ITableCellContainer ColumnSpan(this ITableCellContainer cell, uint value) { ((TableCell)cell).Span = Math.Max(1, value); return cell; }

        public static TextSpanDescriptor Text(this IContainer c, string text) => new TextDescriptor { Block = Leaf(c, new TextBlock()) }.Span(text);
        public static void Text(this IContainer c, Action<TextDescriptor> handler) => handler(new TextDescriptor { Block = Leaf(c, new TextBlock()) });

        public static void Image(this IContainer c, byte[] imageData, ImageScaling scaling = ImageScaling.FitWidth) =>
            Leaf(c, new Picture { Bitmap = imageData == null ? null : SKBitmap.Decode(imageData), Scaling = scaling });

        public static void Image(this IContainer c, System.IO.Stream imageData, ImageScaling scaling = ImageScaling.FitWidth) =>
            Leaf(c, new Picture { Bitmap = imageData == null ? null : SKBitmap.Decode(imageData), Scaling = scaling });

        public static void Canvas(this IContainer c, DrawOnCanvas handler) => Leaf(c, new CanvasElement { Handler = handler });
    }
}
