using System.Collections.Generic;
using System.Linq;
using SynergyXR.ContentProcessingModule.Analyzer;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// The performance report of a whole space: its totals (memory, download, frame rate, draw
    /// calls, triangles) with an overall evaluation, and the report of each piece of content in it.
    /// </summary>
    public class SpaceReport
    {
        public class SpaceSummary
        {
            public ReportEntry PerformanceEvaluationEntry = new ReportEntry { Description = "Performance evaluation" };
            public ReportEntry MemoryUsageEntry = new ReportEntry { Description = "Memory usage" };
            public ReportEntry DownloadSizeEntry = new ReportEntry { Description = "Download size" };
            public ReportEntry FpsEntry = new ReportEntry { Description = "FPS", FormattedValue = "N/A" };
            public ReportEntry DrawcallsEntry = new ReportEntry { Description = "Drawcalls" };
            public ReportEntry TrisEntry = new ReportEntry { Description = "Tris" };
            /// <summary>Issues saying that some content's figures are unknown (not that the space is too heavy).</summary>
            public List<Issue> MissingInfoIssues = new List<Issue>();

            public IEnumerable<ReportEntry> Entries =>
                new[] { PerformanceEvaluationEntry, MemoryUsageEntry, DownloadSizeEntry, FpsEntry, DrawcallsEntry, TrisEntry };
        }

        public SpaceSummary Summary = new SpaceSummary();
        public List<ProcedureContentReport> ProcedureReports = new List<ProcedureContentReport>();
        public List<ModelContentReport> ModelReports = new List<ModelContentReport>();
        public List<ImageContentReport> ImageReports = new List<ImageContentReport>();
        public List<VideoContentReport> VideoReports = new List<VideoContentReport>();
        public List<DocumentContentReport> DocumentReports = new List<DocumentContentReport>();
        /// <summary>The environment's report; null in a space without an environment.</summary>
        public ModelContentReport EnvironmentReport;

        public IEnumerable<ContentReport> ContentReports =>
            ProcedureReports.Cast<ContentReport>().Concat(ModelReports).Concat(ImageReports).Concat(VideoReports).Concat(DocumentReports)
                .Concat(EnvironmentReport != null ? new ContentReport[] { EnvironmentReport } : new ContentReport[0]);

        private IEnumerable<Issue> AllIssues =>
            Summary.Entries.Concat(ContentReports.SelectMany(report => report.AllEntries())).SelectMany(entry => entry.Issues);

        public bool HasErrors() => AllIssues.Any(issue => issue.Severity >= IssueSeverity.Error);

        public bool HasWarnings() => AllIssues.Any(issue => issue.Severity == IssueSeverity.Warning);
    }
}
