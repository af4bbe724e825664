/*
 * Holds the saved state of one chart as plain settable properties: descriptive text and a link,
 * the data and visual filter selections, the report and chart types, the selected pitches and
 * table rows, and a language string.
 */
using Pelberia.Baseball.Model.MultiGame;
namespace Pelberia.Baseball.Model.Persistance
{
    using DataFilters.Persistance;
    using DataPanel;
    using MultiGame;
    using DataFilters;
    using MultiGame.VisualFilters;

    public class ChartData
    {
        public string Name { get; set; }

        public string LinkUrl { get; set; }

        public string Summary { get; set; }

        public DataFilterSelectionState DataFilter { get; set; }

        public VisualFilterSelectionState VisualFilter { get; set; }

        public DataPanelReports ReportType { get; set; }

        public SelectedPitchesState SelectedPitches { get; set; }

        public ZoneSprayChartType ChartType { get; set; }

        public SelectedRowsTableState SelectedRowsTableState { get; set; }

        public string Language { get; set; }
    }
}
