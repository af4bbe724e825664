/*
 * Members shared by all report data: report kind, data filter, emptiness and number of games.
 */
using Pelberia.Baseball.Model.DataFilters;

namespace Pelberia.Baseball.Model.DataPanel;
public interface IReportData
{
    DataPanelReports ReportType { get; }
    DataFilter DataFilter { get; }
    bool IsEmpty { get; }
    int GamesCount { get; }
}
