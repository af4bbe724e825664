using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline.Styles;

/// <summary>
/// Fixed timeline sizes (in points) and icon shapes, grouped by the area they lay out.
/// </summary>
public static class Style
{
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

    public static class Icons
    {
        /// <summary>A right-pointing play triangle, 8 by 10; callers copy it before moving it.</summary>
        public static readonly SKPath PlayingIconPathTemplate = SKPath.ParseSvgPathData("M0,0 L8,5 L0,10 Z");
    }
}
