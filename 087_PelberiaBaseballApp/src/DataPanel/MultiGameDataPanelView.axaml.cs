/*
 * Code-behind for the multi-game data panel view, which loads its markup in the constructor and
 * exposes static converters for that markup's bindings. The converters turn a report type into its
 * localized title, decide from two flags whether the expand button shows, and pick a stack panel's
 * orientation from whether its measured width fits the title, legend and report drop-down side by
 * side. A last converter maps that orientation to the panel's margin.
 */
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Data.Converters;
using Avalonia.Layout;
using Pelberia.Common;
using Pelberia.Baseball.App.DataFilters;
using Pelberia.Baseball.App.MultiGame;
using Pelberia.Baseball.Core.ViewModels.DataPanel;
using Pelberia.Baseball.Resources.Core;
using Pelberia.Controls;
using Pelberia.Views;
using DataReportType = Pelberia.Baseball.Core.ViewModels.DataPanel.MultiGameDataPanelViewModel.DataReportType;

namespace Pelberia.Baseball.App.DataPanel
{
    [SuppressMessage("Design", "SN007:AvoidNameofOperator")]
    public sealed partial class MultiGameDataPanelView : NavigationViewBase<MultiGameDataPanelViewModel>
    {
        public MultiGameDataPanelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Maps each report type to its resource title string; any type not listed yields null, so
        /// no title is shown for it.
        /// </summary>
        public static IValueConverter ReportTypeNameConverter { get; }
            = Converter.Create<DataReportType>(value => value switch
            {
                DataReportType.MultiGameBatTracking => MultiGameBatTrackingReport.BatTrackingReport,
                DataReportType.SingleGameBatTracking => SingleGameBatTrackingReport.BatTrackingReport,
                DataReportType.LocationAccuracy => LocationAccuracyReport.Title,
                DataReportType.PitcherReport => PitcherReport.IndividualPitcherReport,
                DataReportType.BaseStealing => BaseStealingReport.BaseStealingReport,
                DataReportType.PickOffAttempt => PickoffAttemptReport.PickoffAttempts,
                DataReportType.TravelDistance => TravelDistanceReport.TravelDistanceAnalysis,
                DataReportType.PitchEfficiency => PitchEfficiencyReport.PitchEfficiency,
                DataReportType.PitchingSpray => PitchingSprayReport.PitchingSprayChart,
                DataReportType.Umpire => UmpireReport.UmpireTitle,
                DataReportType.SprayChart => SprayChartReport.SprayChart,
                DataReportType.PitchingOutcome => PitchingOutcomeReport.PitchingOutcomes,
                _ => null
            });

        public static IMultiValueConverter IsExpandButtonVisibleConverter { get; }
            = new MultiValueConverter(values =>
            {
                // Only indexes 0 and 1 are read, so the binding must supply at least two booleans.
                bool[] v = values.ToArray();
                // Visible unless the first flag is true and the second false, e.g. (true, false)
                // hides it and (false, false) shows it.
                return !v[0] || v[1];
            });

        /// <summary>
        /// Horizontal only when the available width is strictly greater than the summed widths: for
        /// example 400 against 380 gives horizontal, while 380 against 380 gives vertical.
        /// </summary>
        public static IMultiValueConverter ReportsDropDownWidthStackPanelConverter { get; }
            = new GridSizeConverter<StackPanel, DataFilterView, WatermarkDropDown>(
                (grid, title, legend, dataReportDropDown, dataReportDropDownMargin) =>
                    grid > WidthWithMarginControlSum(title) + WidthWithMarginControlSum(legend) +
                    dataReportDropDownMargin.Left + dataReportDropDown + dataReportDropDownMargin.Right
                        ? Orientation.Horizontal
                        : Orientation.Vertical);

        /// <summary>
        /// Uses the control's last laid-out width plus its horizontal margins, so the result
        /// follows the most recent layout pass.
        /// </summary>
        private static double WidthWithMarginControlSum(Control control) =>
            control.Margin.Left + control.Bounds.Width + control.Margin.Right;

        /// <summary>
        /// Vertical stacking adds 5 units of right and bottom spacing; horizontal uses no margin.
        /// </summary>
        public static IValueConverter ReportsVertOrientationMarginStackPanelConverter { get; } =
            Converter.Create<Orientation>(value =>
                value == Orientation.Vertical ? new Thickness(0, 0, 5, 5) : new Thickness(0));
    }
}
