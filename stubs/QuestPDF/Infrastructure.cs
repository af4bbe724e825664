// Stand-in for QuestPDF's infrastructure types (QuestPDF is not served here): documents, containers,
// units, sizes, text styles and metadata, with only the members the reporting code calls.
using System;
using QuestPDF.Drawing;
using QuestPDF.Elements;

namespace QuestPDF
{
    public static class Settings
    {
        /// <summary>Kept for callers; this engine never checks glyph coverage.</summary>
        public static bool CheckIfAllTextGlyphsAreAvailable { get; set; } = true;
    }
}

namespace QuestPDF.Drawing
{
    public class DocumentMetadata
    {
        public string Title { get; set; }
        public string Author { get; set; }
        public string Creator { get; set; }
        /// <summary>Resolution of the images that GenerateImages makes.</summary>
        public int RasterDpi { get; set; } = 72;
        public static DocumentMetadata Default => new DocumentMetadata();
    }
}

namespace QuestPDF.Infrastructure
{
    public enum Unit { Point, Millimetre, Centimetre, Inch }

    public enum ImageScaling { FitWidth, FitHeight, FitArea, Resize }

    public enum HorizontalAlignment { Left, Center, Right }

    public readonly struct Size
    {
        public Size(float width, float height) { Width = width; Height = height; }
        public float Width { get; }
        public float Height { get; }
    }

    public static class UnitExtensions
    {
        /// <summary>Converts a length in the given unit to PDF points (1/72 inch).</summary>
        public static float ToPoints(this float value, Unit unit) => unit switch
        {
            Unit.Millimetre => value * 72f / 25.4f,
            Unit.Centimetre => value * 72f / 2.54f,
            Unit.Inch => value * 72f,
            _ => value,
        };
    }

    public interface IDocument
    {
        void Compose(IDocumentContainer container);
        DocumentMetadata GetMetadata();
    }

    public interface IDocumentContainer
    {
    }

    /// <summary>A slot in the layout that takes one child element.</summary>
    public interface IContainer
    {
        Element Child { get; set; }
    }

    /// <summary>Immutable text style; every setter returns a new style.</summary>
    public class TextStyle
    {
        internal float? Size { get; private init; }
        internal string Family { get; private init; }
        internal bool? IsBold { get; private init; }
        internal string ColorValue { get; private init; }
        internal TextStyle FallbackStyle { get; private init; }

        public static TextStyle Default => new TextStyle();

        public TextStyle FontSize(float value) => With(s => s.Size = value);
        public TextStyle FontFamily(string value) => With(s => s.Family = value);
        public TextStyle FontColor(string value) => With(s => s.ColorValue = value);
        public TextStyle Bold(bool value = true) => With(s => s.IsBold = value);
        public TextStyle Fallback(Func<TextStyle, TextStyle> fallback) => With(s => s.FallbackStyle = fallback(new TextStyle()));

        /// <summary>Values set here win; unset values come from the parent.</summary>
        internal TextStyle Over(TextStyle parent) => new TextStyle
        {
            Size = Size ?? parent.Size,
            Family = Family ?? FallbackStyle?.EffectiveFamily ?? parent.Family,
            IsBold = IsBold ?? parent.IsBold,
            ColorValue = ColorValue ?? parent.ColorValue,
            FallbackStyle = FallbackStyle ?? parent.FallbackStyle,
        };

        private string EffectiveFamily => Family ?? FallbackStyle?.EffectiveFamily;

        private TextStyle With(Action<Builder> change)
        {
            var b = new Builder { Size = Size, Family = Family, IsBold = IsBold, ColorValue = ColorValue, FallbackStyle = FallbackStyle };
            change(b);
            return new TextStyle { Size = b.Size, Family = b.Family, IsBold = b.IsBold, ColorValue = b.ColorValue, FallbackStyle = b.FallbackStyle };
        }

        private class Builder
        {
            public float? Size; public string Family; public bool? IsBold; public string ColorValue; public TextStyle FallbackStyle;
        }
    }
}
