/*
 * CreateReport turns each piece of metadata into its own content report through the analyzer, sums
 * the figures from those reports with the Get helpers, and adds the environment by hand. It then
 * writes each total, with its limit issue, into the summary. Issues about missing information are
 * recorded in the summary's MissingInfoIssues, which UpdatePerformanceEvaluation reads so it can
 * leave them out. That method must run after the summary issues are in, and it can be called again
 * on the same report later.
 */
using System.Collections.Generic;
using System.Linq;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Util;
using SynergyXR.ContentProcessingModule.Validation;

namespace BelvoTo.Utilities
{
    /// <summary>
    /// Builds a space's performance report from the metadata of its content: each piece's report,
    /// the space's totals checked against the space limits, and the overall evaluation (the worst
    /// of the totals' issues).
    /// </summary>
    public static class SpaceAnalyzer
    {
        public static SpaceReport CreateReport(List<ProcedureMetadata> procedures, List<ModelMetadata> models, List<ImageMetadata> images,
            List<VideoMetadata> videos, List<DocumentMetadata> documents, EnvironmentMetadata environment, ValidationConstants validationConstants)
        {
            // Null lists count as empty and null constants are replaced by a default set, so a
            // report can be built from partial input.
            validationConstants ??= new ValidationConstants();
            var report = new SpaceReport();
            foreach (var metadata in procedures ?? new List<ProcedureMetadata>())
                report.ProcedureReports.Add((ProcedureContentReport)Analyzer.CreateContentReport(metadata, validationConstants));
            foreach (var metadata in models ?? new List<ModelMetadata>())
                report.ModelReports.Add((ModelContentReport)Analyzer.CreateContentReport(metadata, validationConstants));
            foreach (var metadata in images ?? new List<ImageMetadata>())
                report.ImageReports.Add((ImageContentReport)Analyzer.CreateContentReport(metadata, validationConstants));
            foreach (var metadata in videos ?? new List<VideoMetadata>())
                report.VideoReports.Add((VideoContentReport)Analyzer.CreateContentReport(metadata, validationConstants));
            foreach (var metadata in documents ?? new List<DocumentMetadata>())
                report.DocumentReports.Add((DocumentContentReport)Analyzer.CreateContentReport(metadata, validationConstants));
            // The environment gets a report of its own outside ModelReports, so the Get helpers
            // never count it; its figures are added to the totals below.
            if (environment != null)
                report.EnvironmentReport = (ModelContentReport)Analyzer.CreateContentReport(environment, validationConstants);

            var limits = validationConstants.SpaceValidation?.DefaultLimits;
            var summary = report.Summary;
            long memory = GetContentMemoryUsage(report) + (environment?.MemoryUsage ?? 0);
            long download = GetContentDownloadSize(report) + (environment?.DownloadSize ?? 0);
            int drawcalls = GetContentDrawcalls(report) + (environment?.DrawCallCount ?? 0);
            int tris = GetContentTris(report) + (environment?.TriangleCount ?? 0);

            summary.MemoryUsageEntry.FormattedValue = FormatUtil.GetFormattedSizeBytes(memory);
            // Bytes are turned into whole megabytes by integer division before the limit check, so
            // 1,572,864 bytes (1.5 MB) compare as 1.
            summary.MemoryUsageEntry.AddIssue(memory / 1024 / 1024, limits?.MemoryEstimateMb, ContentReport.CompareFunc.GTOEQ_Critical,
                "Large memory usage. No more than {1} recommended.", null, ContentReport.ReportStringFormat.Megabytes);
            summary.DownloadSizeEntry.FormattedValue = FormatUtil.GetFormattedSizeBytes(download);
            summary.DownloadSizeEntry.AddIssue(download / 1024 / 1024, limits?.DownloadSizeMb, ContentReport.CompareFunc.GTOEQ_Critical,
                "Large download size. This will affect first time load.");
            // N0 uses the current culture's digit grouping, so 12345 shows as "12,345" in en-US.
            summary.DrawcallsEntry.FormattedValue = $"{drawcalls:N0}";
            summary.DrawcallsEntry.AddIssue(drawcalls, limits?.DrawcallCnt, ContentReport.CompareFunc.GTOEQ_Critical,
                "High number of drawcalls. This will affect performance. No more than {1} drawcalls recommended.");
            summary.TrisEntry.FormattedValue = $"{tris:N0}";
            summary.TrisEntry.AddIssue(tris, limits?.TriangleCnt, ContentReport.CompareFunc.GTOEQ_Critical,
                "Large number of triangles. This will affect performance. No more than {1} triangles recommended.");

            // Content whose metadata could not be read (version -1) adds nothing to the figures.
            if (report.ModelReports.Any(model => model.Metadata.Version == -1) || environment?.Version == -1)
            {
                // The two warnings go into MissingInfoIssues so the overall evaluation ignores
                // them; only the model reports and the environment are checked for version -1, not
                // procedures.
                summary.MissingInfoIssues.Add(summary.DrawcallsEntry.AddIssue(IssueSeverity.Warning, "Some content has missing drawcalls information."));
                summary.MissingInfoIssues.Add(summary.TrisEntry.AddIssue(IssueSeverity.Warning, "Some content has missing triangles information."));
            }

            UpdatePerformanceEvaluation(report);
            return report;
        }

        /// <summary>The memory the space's content takes once loaded, in bytes (a procedure's own models included in its figure).</summary>
        public static long GetContentMemoryUsage(SpaceReport report) => Metadata(report).Sum(metadata => metadata.MemoryUsage);

        public static long GetContentDownloadSize(SpaceReport report) => Metadata(report).Sum(metadata => metadata.DownloadSize);

        /// <summary>
        /// Only procedures and models add draw calls; an int Sum throws OverflowException once the
        /// total passes int.MaxValue.
        /// </summary>
        public static int GetContentDrawcalls(SpaceReport report) =>
            report.ProcedureReports.Sum(procedure => procedure.Metadata.TotalDrawCalls) + report.ModelReports.Sum(model => model.Metadata.DrawCallCount);

        public static int GetContentTris(SpaceReport report) =>
            report.ProcedureReports.Sum(procedure => procedure.Metadata.TotalTriangles) + report.ModelReports.Sum(model => model.Metadata.TriangleCount);

        /// <summary>The overall evaluation again from the totals as they are now (the frame rate changes while the report is open).</summary>
        public static void UpdatePerformanceEvaluation(SpaceReport report)
        {
            var summary = report.Summary;
            // FpsEntry is read here although CreateReport gives it no issue, so its issues count
            // whenever they are present.
            var worst = new[] { summary.MemoryUsageEntry, summary.DownloadSizeEntry, summary.FpsEntry, summary.DrawcallsEntry, summary.TrisEntry }
                .SelectMany(entry => entry.Issues)
                .Where(issue => !summary.MissingInfoIssues.Contains(issue))
                .Select(issue => issue.Severity)
                .DefaultIfEmpty(IssueSeverity.OK)
                .Max();
            var evaluation = summary.PerformanceEvaluationEntry;
            // Cleared first so each call replaces the evaluation's issue instead of adding
            // another.
            evaluation.Issues.Clear();
            switch (worst)
            {
                case IssueSeverity.Critical:
                case IssueSeverity.Error:
                    evaluation.FormattedValue = "Poor";
                    // Passing worst keeps Error and Critical apart, while both read Poor.
                    evaluation.AddIssue(worst, "The space is too heavy for the device. Remove or reduce content.");
                    break;
                case IssueSeverity.Warning:
                    evaluation.FormattedValue = "Fair";
                    evaluation.AddIssue(IssueSeverity.Warning, "The space may run slowly on the device.");
                    break;
                default:
                    evaluation.FormattedValue = "Good";
                    break;
            }
        }

        /// <summary>
        /// Images, videos and documents count here for memory and download size, unlike for draw
        /// calls and triangles; the environment is not part of this sequence.
        /// </summary>
        private static IEnumerable<Metadata> Metadata(SpaceReport report) =>
            report.ProcedureReports.Select(r => (Metadata)r.Metadata)
                .Concat(report.ModelReports.Select(r => (Metadata)r.Metadata))
                .Concat(report.ImageReports.Select(r => (Metadata)r.Metadata))
                .Concat(report.VideoReports.Select(r => (Metadata)r.Metadata))
                .Concat(report.DocumentReports.Select(r => (Metadata)r.Metadata));
    }
}
