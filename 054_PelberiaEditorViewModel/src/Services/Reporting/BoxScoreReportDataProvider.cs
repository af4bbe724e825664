/*
 * Supplies box-score data for edit reports by overriding the hooks of EditReportDataProviderBase:
 * a file-name suffix, a BoxScoreComposer that lays out the titled table groups, and the stats,
 * which come from the report data service for a sport and its tagged clips.
 */
using Pelberia.Client.Reporting;
using Pelberia.Client.Reporting.Generating;
using Pelberia.Data.Queries;
using Pelberia.Editor.Services.Sports;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Services.Reporting
{
    public class BoxScoreReportDataProvider : EditReportDataProviderBase
    {
        private readonly IReportDataService _reportDataService;

        public BoxScoreReportDataProvider(
            IDataProvider dataProvider, 
            IReportDataService reportDataService,
            ISportsContentAdapterFactory sportsContentAdapterFactory) : base(dataProvider, sportsContentAdapterFactory)
        {
            _reportDataService = reportDataService;
        }

        /// <summary>
        /// The leading space and the .pdf extension are both part of the returned text.
        /// </summary>
        public override string GetFileNameEnding() => " box score.pdf";

        protected override IReportComposerBase CreateReportComposer(
            List<(string, TableData[])> editStats,
            string title,
            string fileName,
            string[] reportFooter,
            string upperLeftHeader,
            PaperLayout paperLayout)
        {
            // The paperLayout argument is not passed on, so the composer gets only the stats,
            // title, file name, footer lines and header.
            return new BoxScoreComposer(editStats, title, fileName, reportFooter, upperLeftHeader);
        }

        public override ReportStats GetReportStats(string sportId, Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags)
        {
            // Passes the whole clip-to-tags map to GetBoxScoreStats without changes.
            return _reportDataService.GetBoxScoreStats(sportId, availableClipsAndTheirTags);
        }
    }
}
