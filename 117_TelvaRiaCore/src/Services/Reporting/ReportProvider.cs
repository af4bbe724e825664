using Pelberia;
using TelvaRia.Core.Extensions;
using TelvaRia.Model.Reporting;
using TelvaRia.Model.Services;
using System.Threading;
using System.Threading.Tasks;

namespace TelvaRia.Core.Services.Reporting;

/// <summary>
/// Builds tagging reports from report payloads, fetching each tag's data in parallel and passing
/// the result through the team's post generation service.
/// </summary>
public class ReportProvider : IReportProvider
{
    private readonly IDataProvider _dataProvider;
    private readonly IPostGenerationServiceFactory _postGenerationServiceFactory;

    public ReportProvider(IDataProvider dataProvider, IPostGenerationServiceFactory postGenerationServiceFactory)
    {
        _dataProvider = dataProvider;
        _postGenerationServiceFactory = postGenerationServiceFactory;
    }

    public async Task<TaggingReport> GetReport(MultiReportPayload reportPayloads, bool rootRowsOnly, CancellationToken token)
    {
        // Payloads run concurrently and the results keep the same order as reportPayloads.Items,
        // since tasks is an array in that order.
        var tasks = reportPayloads.Items.Select(reportPayload => GetReport(reportPayload, rootRowsOnly, token)).ToArray();

        await Task.WhenAll(tasks);

        // Result is safe to read here because WhenAll has already completed every task.
        return new MultiTaggingReport(tasks.Select(t => t.Result).ToArray());
    }

    public async Task<TaggingReport> GetReport(ReportPayload reportPayload, bool rootRowsOnly, CancellationToken token)
    {
        // The post generation service depends on the payload's team, so two payloads for different
        // teams are enriched differently.
        var postGenerationService = await _postGenerationServiceFactory.GetService(reportPayload.TeamId, token);

        var taggingReport = new TaggingReport();

        var tasks = new List<Task>();

        foreach (var tagPayload in reportPayload.TagPayloads)
        {
            // All tag payloads write into the one shared taggingReport concurrently; AddToReport
            // is the only place that touches it.
            var task = GetSingleReportAndAddToTaggingReport(postGenerationService, taggingReport, tagPayload, rootRowsOnly, token);

            tasks.Add(task);
        }

        await Task.WhenAll(tasks);

        if (rootRowsOnly)
        {
            // The tag report normally has one expression per role (stage). In the render that calls Enrich with rootRowsOnly = true we build only the first (root) expression 
            // in order to calculate the total number of possessions and show the first cards on screen faster. Then, in the following render, we'll go over the rest of the expressions.
            // We need to mark the reports with a "isPartial" flag, so that the post generation logic won't mess up with their data (example: no expression to add a total count).
            taggingReport.Values.SelectMany(i => i).DoNow(r => r.IsPartial = true);
        }

        return await postGenerationService.Enrich(taggingReport, token);
    }

    /// <summary>
    /// Keeps the multi or single shape of the input, reducing each report to its default stage
    /// rows.
    /// </summary>
    public TaggingReport CreateDefaultStageTaggingReport(TaggingReport reportData)
    {
        if (reportData is MultiTaggingReport multiReport)
        {
            return new MultiTaggingReport(
                multiReport.Items.Select(item => new TaggingReport(item.GetDefaultStageTagReports())).ToArray());
        }
        else
        {
            return new TaggingReport(reportData.GetDefaultStageTagReports());
        }
    }

    private async Task GetSingleReportAndAddToTaggingReport(IPostGenerationService postGenerationService, TaggingReport taggingReport, TagPayload tagPayload, bool rootRowsOnly, CancellationToken token)
    {
        // Take(1) keeps only the root expression; with no expressions this is an empty list, not
        // an error.
        var descriptors = rootRowsOnly ? tagPayload.Expressions.Take(1).ToList() : tagPayload.Expressions;

        var reports = await _dataProvider.GenerateReportWithAdditionalStats(descriptors, cancellationToken: token);

        postGenerationService.AddToReport(taggingReport, tagPayload.TagPlaceholder, reports);
    }
}
