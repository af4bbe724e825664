/*
 * Central table of drawing constants for the timeline: one parsed icon path and pixel sizes
 * grouped by area (composition columns, matrix, header, scroll bars, tick line, row content and
 * icons). Most values are static readonly ushort fields. A few are computed from other fields when
 * the type is initialized, so their place in the file matters.
 */
using SkiaSharp;

namespace Pelberia.Client.Controls.Timeline
{
    public static class Style
    {
        internal static class Icons
        {
            /// <summary>
            /// Parsed once when the type is initialized and shared through a single static SKPath
            /// instance.
            /// </summary>
            internal static readonly SKPath PlayingIconPathTemplate = SKPath.ParseSvgPathData("M7.5,1A6.5,6.5,0,1,1,1,7.5,6.51,6.51,0,0,1,7.5,1m0-1A7.5,7.5,0,1,0,15,7.5,7.5,7.5,0,0,0,7.5,0Z M 10 7.5 6 11 6 4 10 7.5 10 7.5 Z");
        }

        public static class Sizing
        {
            internal static class Composition
            {                
                /// <summary>
                /// The name column may range from 50 to 300 pixels and starts at 195.
                /// </summary>
                internal static readonly ushort NumberColumnWidth = 49;
                internal static readonly ushort MatrixHeaderMinHeight = 52;
                /// <summary>
                /// The matrix header starts at 92 pixels and cannot shrink below 52.
                /// </summary>
                internal static readonly ushort MatrixHeaderInitialHeight = 92;                
                internal static readonly ushort NameColumnMinWidth = 50;
                internal static readonly ushort NameColumnDefaultWidth = 195;
                internal static readonly ushort NameColumnMaxWidth = 300;
                internal static readonly ushort SplitterColumnWidth = 2;
                internal static readonly ushort CountColumnWidth = 35;
                internal static readonly ushort ClipFlagWidth = 8;
                internal static readonly ushort ClipFlagHeight = 8;
                /// <summary>
                /// Sums the number, minimum-name, splitter and count columns plus 5: 49 + 50 + 2 +
                /// 35 + 5 = 141. Static initializers run in textual order, so this line must stay
                /// below the fields it reads, or those fields would still read 0.
                /// </summary>
                internal static readonly int TimeIndicatorMinColumnWidth = NumberColumnWidth + NameColumnMinWidth + SplitterColumnWidth + CountColumnWidth + 5;
                /// <summary>
                /// 50 + 2 + 2 = 54; it relies on the same textual ordering as the line above.
                /// </summary>
                internal static readonly int MatrixHeaderMinColumnWidth = NameColumnMinWidth + SplitterColumnWidth + 2;
            }
            
            public static class Matrix
            {
                /// <summary>
                /// These are public int values, unlike the internal ushort sizes elsewhere in this
                /// class.
                /// </summary>
                public static readonly int ColumnWidth = 35;

                public static readonly int ColumnMediumWidth = 44;
            }

            internal static class Header
            {
                internal static readonly ushort DurationLabelTopPadding = 9;
                internal static readonly ushort MediaStatusIndicatorLeftMargin = 5;
                internal static readonly ushort MediaStatusIndicatorTopMargin = 11;
                internal static readonly ushort BandHeight = 16;
                internal static readonly ushort ClockBarHeight = 21;
                internal static readonly ushort BottomSpacing = 16;
                /// <summary>
                /// Ushort subtraction yields an int, so the result is cast back: 16 - 3 = 13.
                /// </summary>
                internal static readonly ushort IntervalsBandHeight = (ushort)(BandHeight - 3);
            }

            internal static class Scroll
            {
                internal static readonly ushort ScrollBarWidth = 18;
                internal static readonly ushort ScrollBarHeight = 18;
            }

            internal static class Tickline
            {
                internal static readonly ushort HeaderWidth = 13;
                internal static readonly ushort HeaderHeight = 23;
            }

            internal static class Content
            {
                internal static readonly ushort NumberLeftPadding = 4;
                internal static readonly ushort NumberVerticalPadding = 5;
                internal static readonly ushort TitleLeftPadding = 22;
                internal static readonly ushort TitleLeftLevelPadding = 16;
                internal static readonly ushort TitleRightPadding = 2;
                internal static readonly ushort ColumnTitleBottomPadding = 8;
                internal static readonly ushort ColumnTitleTopPadding = 17;
                /// <summary>
                /// This equals the top padding plus the bottom padding above: 17 + 8 = 25.
                /// </summary>
                internal static readonly ushort ColumnTitleTopBottomPadding = 25;
                internal static readonly ushort PlayingIndicatorRightPadding = 2;

                internal static readonly ushort RowHeight = 23;
                internal static readonly ushort RowSpacing = 1;
                internal static readonly ushort RowFlaggedBoxWidth = 3;
            }

            internal static class Icons
            {
                internal static readonly ushort SelectHeight = 13;
                internal static readonly ushort SelectAllHeight = 16;
                internal static readonly ushort CollapseExpandArrowHeight = 8;
                internal static readonly ushort CollapseExpandArrowWidth = 10;
                internal static readonly ushort UnhideRowArrowWidth = 8;
                internal static readonly ushort UnhideRowArrowHeight = 5;
                internal static readonly ushort UnhideRowArrowHitBoxPadding = 5;
            }
        }
    }
}
