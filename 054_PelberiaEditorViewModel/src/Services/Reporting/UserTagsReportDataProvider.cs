/*
 * Supplies the user-tags PDF report to the shared edit-report base. Stats come from the report
 * data service and layout from UserTagsComposer. The limit on stat columns depends on the paper
 * layout, and header text is shortened to fit before the base adjustments run.
 */
using Pelberia.Client.Controls.ShotChart.ViewModels;
using Pelberia.Client.Reporting;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Data.Queries;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Services.Reporting;

public class UserTagsReportDataProvider : EditReportDataProviderBase
{
    private readonly IReportDataService _reportDataService;

    public UserTagsReportDataProvider(IDataProvider dataProvider, IReportDataService reportDataService, ISportsContentAdapterFactory sportsContentAdapterFactory)
        : base(dataProvider, sportsContentAdapterFactory)
    {
        _reportDataService = reportDataService;
    }

    public override string GetFileNameEnding()
    {
        return " user tags.pdf";
    }

    protected override int GetMaxNumberOfStatColumns(PaperLayout paperLayout)
    {
        // Portrait allows 32 stat columns and landscape 22; any other layout value also gets 22.
        switch (paperLayout)
        {
            case PaperLayout.Landscape:
                return 22;
            case PaperLayout.Portrait:
                return 32;
            default:
                return 22;
        }
    }

    protected override IReportComposerBase CreateReportComposer(List<(string, TableData[])> editStats, string title,
        string fileName, string[] reportFooter, string upperLeftHeader, PaperLayout paperLayout)
    {
        return new UserTagsComposer(editStats, title, fileName, reportFooter, upperLeftHeader, paperLayout);
    }

    public override ReportStats GetReportStats(string sportId, Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags)
    {
        // The stats come from the map of clips to their tags, passed on unchanged.
        return _reportDataService.GetUserTagStats(availableClipsAndTheirTags);
    }

    protected override void AdjustHeaders(TableDataCell[] headers, PaperLayout paperLayout)
    {
        foreach (var tableDataCell in headers)
        {
            // Every header longer than 25 characters is cut to its first 25, and cells or content
            // that are null are skipped.
            if (tableDataCell?.Content?.Length > 25)
            {
                tableDataCell.Content = tableDataCell.Content.Substring(0, 25);
            }
        }

        // When the header count is one less than the composer's fixed-width column count, the last
        // two columns get tighter limits: the second-to-last is cut to 21 characters and the last
        // to 13. For example, a 30-character last header becomes 25 in the loop above, then 13
        // here.
        if (headers.Length == (UserTagsComposer.GetMaxFixedWidthColumns(paperLayout) - 1) /*size of headers division array*/)
        {
            // At least two headers are needed before the second-to-last can be indexed.
            if (headers.Length > 1)
            {
                if (headers[(headers.Length - 2)]?.Content?.Length > 21)
                {
                    headers[(headers.Length - 2)].Content = headers[(headers.Length - 2)].Content.Substring(0, 21);
                }
            }

            if (headers.Any())
            {
                if (headers.Last()?.Content?.Length > 13)
                {
                    headers.Last().Content = headers.Last()?.Content.Substring(0, 13);
                }
            }
        }

        // The base adjustments run after this trimming, so they see the shortened text.
        base.AdjustHeaders(headers, paperLayout);
    }
}
