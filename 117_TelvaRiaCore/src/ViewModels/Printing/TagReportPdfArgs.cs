/*
 * Input for a tag report PDF; the team selection is settable so the print modal can replace it,
 * and Summary is derived from it on each read.
 */
using TelvaRia.Core.ViewModels.DataPanel.Games;
using TelvaRia.Core.ViewModels.Filters.Team;

namespace TelvaRia.Core.ViewModels.Printing;

public class TagReportPdfArgs : IPdfArgs
{
    public TeamFilterSelection TeamFilterSelection { get; set; }
    public IReadOnlyCollection<TagReportLineViewModel> ReportRows { get; set; }
    public IReadOnlyCollection<string> OrderedColumnKeys { get; set; }
    public string Source => "PCLA";
    public string Summary => TeamFilterSelection.GetSummary();
}
