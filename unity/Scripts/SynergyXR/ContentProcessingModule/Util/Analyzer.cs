using System;
using System.Linq;
using SynergyXR.ContentProcessingModule.Analyzer;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Validation;

namespace SynergyXR.ContentProcessingModule.Util
{
    /// <summary>
    /// Turns the metadata of one content file into its report: an entry for each measured value,
    /// with a warning where the value is over the recommended limit.
    /// </summary>
    public static class Analyzer
    {
        public static ContentReport CreateContentReport(Metadata metadata, ValidationConstants validationConstants)
        {
            if (metadata == null)
            {
                throw new ArgumentNullException(nameof(metadata));
            }
            validationConstants ??= new ValidationConstants();
            switch (metadata)
            {
                case ProcedureMetadata procedureMetadata:
                    return ProcedureAnalyzer.CreateReport(procedureMetadata, validationConstants);
                case ModelMetadata modelMetadata:
                    return CreateModelReport(modelMetadata, validationConstants);
                case ImageMetadata imageMetadata:
                    var imageReport = new ImageContentReport { ContentType = metadata.ContentType, Metadata = imageMetadata };
                    AddSizeEntries(imageReport, imageMetadata);
                    imageReport.AddEntry("Resolution", $"{imageMetadata.Width}x{imageMetadata.Height}");
                    return imageReport;
                case VideoMetadata videoMetadata:
                    var videoReport = new VideoContentReport { ContentType = metadata.ContentType, Metadata = videoMetadata };
                    AddSizeEntries(videoReport, videoMetadata);
                    return videoReport;
                case AudioMetadata audioMetadata:
                    var audioReport = new AudioContentReport { ContentType = metadata.ContentType, Metadata = audioMetadata };
                    AddSizeEntries(audioReport, audioMetadata);
                    return audioReport;
                case DocumentMetadata documentMetadata:
                    var documentReport = new DocumentContentReport { ContentType = metadata.ContentType, Metadata = documentMetadata };
                    AddSizeEntries(documentReport, documentMetadata);
                    return documentReport;
                default:
                    var report = new ContentReport { ContentType = metadata.ContentType, Metadata = metadata };
                    AddSizeEntries(report, metadata);
                    return report;
            }
        }

        internal static ModelContentReport CreateModelReport(ModelMetadata metadata, ValidationConstants validationConstants)
        {
            var limits = validationConstants.ModelValidation?.DefaultLimits;
            var report = new ModelContentReport { ContentType = metadata.ContentType, Metadata = metadata };
            var memory = report.AddEntry("Memory usage", FormatUtil.GetFormattedSizeBytes(metadata.MemoryUsage));
            memory.AddIssue(metadata.MemoryUsage / 1024 / 1024, limits?.MemoryEstimateMb, ContentReport.CompareFunc.GreaterThan,
                "Large memory usage. No more than {1} recommended.", "Reduce texture resolutions or number of triangles.", ContentReport.ReportStringFormat.Megabytes);
            report.AddEntry("Download size", FormatUtil.GetFormattedSizeBytes(metadata.DownloadSize));
            report.AddEntry("Triangles", $"{metadata.TriangleCount:N0}")
                .AddIssue(metadata.TriangleCount, limits?.TriangleCnt, ContentReport.CompareFunc.GreaterThan,
                    "Large number of triangles. This might affect performance. No more than {1} triangles recommended.");
            report.AddEntry("Drawcalls", $"{metadata.DrawCallCount:N0}")
                .AddIssue(metadata.DrawCallCount, limits?.DrawCalls, ContentReport.CompareFunc.GreaterThan,
                    "High number of drawcalls. This will affect performance. No more than {1} drawcalls recommended.");
            foreach (var texture in metadata.Textures ?? Enumerable.Empty<ImageMetadata>())
            {
                var textureReport = new ImageContentReport { ContentType = texture.ContentType, Metadata = texture };
                textureReport.AddEntry("Resolution", $"{texture.Width}x{texture.Height}");
                report.TextureReports.Add(textureReport);
            }
            foreach (var animation in metadata.Animations ?? Enumerable.Empty<string>())
            {
                report.AnimationReports.Add(new ReportEntry { Description = animation });
            }
            return report;
        }

        private static void AddSizeEntries(ContentReport report, Metadata metadata)
        {
            report.AddEntry("Memory usage", FormatUtil.GetFormattedSizeBytes(metadata.MemoryUsage));
            report.AddEntry("Download size", FormatUtil.GetFormattedSizeBytes(metadata.DownloadSize));
        }
    }
}
