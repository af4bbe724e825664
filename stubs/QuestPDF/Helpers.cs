// Stand-in for QuestPDF's helpers (QuestPDF is not served here): page sizes and the colour names
// the reporting code uses.
namespace QuestPDF.Helpers
{
    public class PageSize
    {
        public PageSize(float width, float height) { Width = width; Height = height; }
        public float Width { get; }
        public float Height { get; }

        /// <summary>The same size with the longer side across.</summary>
        public PageSize Landscape() => new PageSize(System.Math.Max(Width, Height), System.Math.Min(Width, Height));
        public PageSize Portrait() => new PageSize(System.Math.Min(Width, Height), System.Math.Max(Width, Height));
    }

    /// <summary>Sizes in points (1/72 inch).</summary>
    public static class PageSizes
    {
        public static PageSize A3 => new PageSize(841.9f, 1190.6f);
        public static PageSize A4 => new PageSize(595.4f, 841.9f);
        public static PageSize A5 => new PageSize(419.6f, 595.4f);
        public static PageSize Letter => new PageSize(612f, 792f);
        public static PageSize Legal => new PageSize(612f, 1008f);
    }

    public static class Colors
    {
        public const string White = "#FFFFFF";
        public const string Black = "#000000";
        public const string Transparent = "#00000000";

        public static class Grey
        {
            public const string Lighten1 = "#BDBDBD";
            public const string Lighten2 = "#E0E0E0";
            public const string Lighten3 = "#EEEEEE";
            public const string Medium = "#9E9E9E";
        }
    }
}
