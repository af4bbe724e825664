/*
 * Gathers the timeline's fixed layout sizes, in points, and its icon shapes into nested static
 * classes, one per area laid out. The sizes are float constants. The navigation icons are SVG path
 * strings on a 10 by 10 grid; only the play triangle is parsed into an SKPath.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Styles;

/// <summary>
/// Fixed timeline sizes (in points) and icon shapes, grouped by the area they lay out.
/// </summary>
public static class Style
{
    /// <summary>
    /// These are const, so their values are compiled into each assembly that uses them, and a
    /// change only takes effect in assemblies rebuilt against it.
    /// </summary>
    public static class Sizing
    {
        public static class Composition
        {
            public const float ClipFlagHeight = 8;
            public const float ClipFlagWidth = 6;
            public const float CountColumnWidth = 30;
            public const float MatrixHeaderInitialHeight = 120;
            public const float MatrixHeaderMinColumnWidth = 150;
            public const float MatrixHeaderMinHeight = 60;
            /// <summary>
            /// The default width of 180 lies between the minimum of 100 and the maximum of 400, so
            /// it is valid without clamping.
            /// </summary>
            public const float NameColumnDefaultWidth = 180;
            public const float NameColumnMaxWidth = 400;
            public const float NameColumnMinWidth = 100;
            public const float NumberColumnWidth = 30;
            public const float SplitterColumnWidth = 4;
            public const float TimeIndicatorMinColumnWidth = 40;
        }

        public static class Content
        {
            public const float ColumnTitleBottomPadding = 4;
            public const float ColumnTitleTopBottomPadding = 4;
            public const float ColumnTitleTopPadding = 4;
            public const float NumberLeftPadding = 4;
            public const float NumberVerticalPadding = 2;
            public const float PlayingIndicatorRightPadding = 4;
            public const float RowFlaggedBoxWidth = 4;
            public const float RowHeight = 20;
            public const float RowSpacing = 1;
            public const float TitleLeftLevelPadding = 12;
            public const float TitleLeftPadding = 6;
            public const float TitleRightPadding = 4;
        }

        public static class Header
        {
            public const float BandHeight = 20;
            public const float ClockBarHeight = 24;
            public const float DurationLabelTopPadding = 4;
            public const float IntervalsBandHeight = 16;
            public const float MediaStatusIndicatorLeftMargin = 6;
            public const float MediaStatusIndicatorTopMargin = 6;
        }

        public static class Icons
        {
            public const float CollapseExpandArrowHeight = 6;
            public const float CollapseExpandArrowWidth = 8;
            public const float SelectHeight = 12;
            public const float UnhideRowArrowHeight = 6;
            public const float UnhideRowArrowHitBoxPadding = 4;
            public const float UnhideRowArrowWidth = 8;
        }

        public static class Matrix
        {
            public const float ColumnWidth = 40;
        }

        public static class Scroll
        {
            public const float ScrollBarHeight = 12;
            public const float ScrollBarWidth = 12;
        }

        public static class Tickline
        {
            public const float HeaderHeight = 12;
            public const float HeaderWidth = 16;
        }
    }

    /// <summary>
    /// The play triangle is static readonly rather than const because an SKPath cannot be a
    /// compile-time constant; it is parsed once, when the class is first used.
    /// </summary>
    public static class Icons
    {
        /// <summary>A right-pointing play triangle, 8 by 10; callers copy it before moving it.</summary>
        public static readonly SKPath PlayingIconPathTemplate = SKPath.ParseSvgPathData("M0,0 L8,5 L0,10 Z");

        // The header's navigation buttons, 10 by 10, as SVG path data.
        public const string SkipBackwards = "M0,0 L2,0 L2,10 L0,10 Z M10,0 L10,10 L6,5 Z M6,0 L6,10 L2,5 Z";
        public const string StepBackwards = "M0,0 L2,0 L2,10 L0,10 Z M9,0 L9,10 L3,5 Z";
        /// <summary>
        /// Each circle is an arc that ends 0.01 from its start, because an SVG arc whose endpoints
        /// coincide draws nothing. The inner circle runs the other way, so under the default
        /// winding fill it cuts a hole of radius 2 out of the radius-5 disc.
        /// </summary>
        public const string Target = "M5,0 A5,5 0 1 1 4.99,0 Z M5,3 A2,2 0 1 0 5.01,3 Z";
        /// <summary>
        /// The forward icons mirror the backward ones: a bar from x 8 to 10, with one triangle for
        /// a step and two for a skip.
        /// </summary>
        public const string StepForward = "M8,0 L10,0 L10,10 L8,10 Z M1,0 L7,5 L1,10 Z";
        public const string SkipForward = "M8,0 L10,0 L10,10 L8,10 Z M0,0 L4,5 L0,10 Z M4,0 L8,5 L4,10 Z";
    }
}
