/*
 * Preview for user-tag edit reports that reuses the edit-statistics preview. It differs only in
 * requiring an EditReportDataProviderBase and in rebuilding the report when the paper layout
 * changes.
 */
using Pelberia.Client.Reporting;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Client.Reporting.Rendering;
using Pelberia.Editor.Model.Events;
using Pelberia.Editor.ViewModel.Services.Reporting;

namespace Pelberia.Editor.ViewModel.ViewModel.Dialogs.Reporting;

public class UserTagsDefaultReportPreviewViewModel : EditStatsDefaultReportPreviewViewModel
{
    public UserTagsDefaultReportPreviewViewModel(IReportComposerBase reportComposer, PrintEditEventArgs printData,
        EditReportDataProviderBase reportDataProvider) : base(reportComposer, printData, reportDataProvider)
    {
    }

    protected override void OnSelectedPaperLayoutChanged(PaperLayout layout)
    {
        // Not awaited. The version check inside UpdateReportData discards this rebuild if a newer
        // one starts.
        UpdateReportData();
    }
}
