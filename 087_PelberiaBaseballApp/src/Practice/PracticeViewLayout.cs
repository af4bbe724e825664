/*
 * Chooses between a single-column and a dual-column practice layout from the view's bounds. Each
 * helper repeats the same width test and then returns the matching sub-view width, wrap-panel
 * minimum or grid column width.
 */
using Avalonia;
using Avalonia.Controls;

namespace Pelberia.Baseball.App.Practice
{
    public static class PracticeViewLayout
    {
        public const double WideSubViewWidth = 732;
        public const double NarrowSubViewWidth = 660;
        public const double SingleColumnLayoutBoundary = 1391;
        public const double DualLayoutMinWidth = 1413;

        internal const int PracticeViewLayoutWidthOffset = 79;
        internal const int SimGameTeamColumnWidth = 200;
        internal const int BattingPracticeTeamColumnWidth = 307;
        internal const int BullpenTeamColumnWidth = 379;
        internal const int TrainingWorkoutTeamColumnWidth = 248;
        internal const int PlayerColumnWidth = 150;

        internal static bool IsSingleColumnLayout(Rect bounds)
        {
            // Example: bounds 1200 wide gives 1121, which is below 1391, so the layout is
            // single-column. Bounds 1470 wide gives 1391, which is not below the boundary, so the
            // layout is dual.
            var menuBoundsWidth = bounds.Width - PracticeViewLayoutWidthOffset;
            // Bounds of 79 or less give a non-positive width, which counts as the dual layout.
            return menuBoundsWidth > 0 && menuBoundsWidth < SingleColumnLayoutBoundary;
        }

        internal static double GetAdaptiveSubViewWidth(Rect bounds)
        {
            return IsSingleColumnLayout(bounds) ? WideSubViewWidth : NarrowSubViewWidth;
        }

        internal static double GetWrapPanelMinWidth(Rect bounds)
        {
            // In the single-column layout a minimum of 0 places no width floor on the wrap panel.
            return IsSingleColumnLayout(bounds) ? 0 : DualLayoutMinWidth;
        }

        internal static GridLength GetAdaptiveColumnWidth(Rect bounds, int singleColumnStarValue, int dualColumnPixelWidth)
        {
            // In the single-column layout the column takes a star share of the free space. In the
            // dual layout it has a fixed pixel width.
            return IsSingleColumnLayout(bounds)
                ? new GridLength(singleColumnStarValue, GridUnitType.Star)
                : new GridLength(dualColumnPixelWidth);
        }
    }
}
