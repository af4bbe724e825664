/*
 * Builds the report for one procedure from its metadata. It adds entries for memory, download
 * size, steps, triangles and drawcalls, checking each number against the procedure limits. It then
 * attaches one child report per model, image, video and audio file, made by Util.Analyzer. Because
 * these children are listed in ChildContentReports, the procedure's HasErrors and HasWarnings see
 * their issues too.
 */
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Util;
using SynergyXR.ContentProcessingModule.Validation;

namespace SynergyXR.ContentProcessingModule.Analyzer
{
    /// <summary>
    /// A procedure's report: its totals against the procedure limits, and a report on each model,
    /// image, video and sound it uses.
    /// </summary>
    public static class ProcedureAnalyzer
    {
        public static ProcedureContentReport CreateReport(ProcedureMetadata metadata, ValidationConstants validationConstants)
        {
            // No metadata gives no report, so callers must handle a null result.
            if (metadata == null)
            {
                return null;
            }
            // Null constants fall back to the defaults. ProcedureValidation may still be null, so
            // limits can be null; then every AddIssue below returns without adding an issue.
            validationConstants ??= new ValidationConstants();
            var limits = validationConstants.ProcedureValidation?.DefaultLimits;
            var report = new ProcedureContentReport { ContentType = metadata.ContentType, Metadata = metadata };
            // Bytes are turned into whole megabytes by integer division, so the fraction is
            // dropped: 157,286,400 bytes becomes 150. With GreaterThan, a value equal to the limit
            // adds no issue.
            report.AddEntry("Memory usage", FormatUtil.GetFormattedSizeBytes(metadata.MemoryUsage))
                .AddIssue(metadata.MemoryUsage / 1024 / 1024, limits?.MemoryEstimateMb, ContentReport.CompareFunc.GreaterThan,
                    "Large memory usage. No more than {1} recommended.", null, ContentReport.ReportStringFormat.Megabytes);
            report.AddEntry("Download size", FormatUtil.GetFormattedSizeBytes(metadata.DownloadSize))
                .AddIssue(metadata.DownloadSize / 1024 / 1024, limits?.DownloadSizeMb, ContentReport.CompareFunc.GreaterThan,
                    "Large download size. No more than {1} recommended.", null, ContentReport.ReportStringFormat.Megabytes);
            // Steps are only reported; no limit is checked for them.
            report.AddEntry("Steps", $"{metadata.TotalSteps:N0}");
            report.AddEntry("Triangles", $"{metadata.TotalTriangles:N0}")
                .AddIssue(metadata.TotalTriangles, limits?.TriangleCnt, ContentReport.CompareFunc.GreaterThan,
                    "Large number of triangles. This might affect performance. No more than {1} triangles recommended.");
            report.AddEntry("Drawcalls", $"{metadata.TotalDrawCalls:N0}")
                .AddIssue(metadata.TotalDrawCalls, limits?.DrawcallCnt, ContentReport.CompareFunc.GreaterThan,
                    "Procedure requires {0} drawcalls. This might affect performance. No more than {1} drawcalls recommended.");
            // The order here (models, then images, videos, audio) matches the order
            // ChildContentReports lists the children in, which is the order AllEntries walks them.
            foreach (var model in metadata.Models)
            {
                report.ModelReports.Add(Util.Analyzer.CreateModelReport(model, validationConstants));
            }
            foreach (var image in metadata.Images)
            {
                // The direct cast throws InvalidCastException if the returned report is of another
                // kind. A null result is kept and later skipped by AllEntries.
                report.ImageReports.Add((ImageContentReport)Util.Analyzer.CreateContentReport(image, validationConstants));
            }
            foreach (var video in metadata.Videos)
            {
                report.VideoReports.Add((VideoContentReport)Util.Analyzer.CreateContentReport(video, validationConstants));
            }
            foreach (var audio in metadata.Audio)
            {
                report.AudioReports.Add((AudioContentReport)Util.Analyzer.CreateContentReport(audio, validationConstants));
            }
            return report;
        }
    }
}
