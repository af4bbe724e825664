using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SynergyXR.ContentProcessingModule.ContentMetadata;
using SynergyXR.ContentProcessingModule.Types;

namespace SynergyXR.ContentProcessingModule.Analyzer
{
    /// <summary>
    /// The report on one content file: its metadata and the measured entries with their issues;
    /// a report on content made of other content (a model's textures, a procedure's files) holds
    /// their reports as children.
    /// </summary>
    public class ContentReport
    {
        /// <summary>How a value is checked against its limit; the "_Critical" ones give critical issues.</summary>
        public enum CompareFunc
        {
            GreaterThan,
            LessThan,
            GTOEQ_Critical,
            LTOEQ_Critical,
            LargerThan = GreaterThan,
        }

        /// <summary>How the value and limit are written into an issue's text.</summary>
        public enum ReportStringFormat
        {
            Number,
            Megabytes,
        }

        public ContentType ContentType;
        public Metadata Metadata { get; set; }
        public List<ReportEntry> Entries = new List<ReportEntry>();

        public ReportEntry AddEntry(string description, string formattedValue = null)
        {
            var entry = new ReportEntry { Description = description, FormattedValue = formattedValue };
            Entries.Add(entry);
            return entry;
        }

        /// <summary>The reports of the content this content is made of.</summary>
        public virtual IEnumerable<ContentReport> ChildContentReports()
        {
            return Enumerable.Empty<ContentReport>();
        }

        /// <summary>This report's entries followed by those of its children, depth first.</summary>
        public List<ReportEntry> AllEntries()
        {
            var entries = new List<ReportEntry>(Entries);
            foreach (var child in ChildContentReports().Where(child => child != null))
            {
                entries.AddRange(child.AllEntries());
            }
            return entries;
        }

        public bool HasErrors()
        {
            return AllEntries().Any(entry => entry.Issues.Any(issue => issue.Severity >= IssueSeverity.Error));
        }

        public bool HasWarnings()
        {
            return AllEntries().Any(entry => entry.Issues.Any(issue => issue.Severity == IssueSeverity.Warning));
        }
    }

    /// <summary>A report whose metadata is of one kind, as its users read it.</summary>
    public abstract class ContentReport<TMetadata> : ContentReport where TMetadata : Metadata
    {
        [JsonIgnore]
        public new TMetadata Metadata
        {
            get => base.Metadata as TMetadata;
            set => base.Metadata = value;
        }
    }

    public class ModelContentReport : ContentReport<ModelMetadata>
    {
        public List<ImageContentReport> TextureReports = new List<ImageContentReport>();
        public List<ReportEntry> AnimationReports = new List<ReportEntry>();

        public override IEnumerable<ContentReport> ChildContentReports() => TextureReports;
    }

    public class ImageContentReport : ContentReport<ImageMetadata>
    {
    }

    public class VideoContentReport : ContentReport<VideoMetadata>
    {
    }

    public class AudioContentReport : ContentReport<AudioMetadata>
    {
    }

    public class DocumentContentReport : ContentReport<DocumentMetadata>
    {
    }

    public class ProcedureContentReport : ContentReport<ProcedureMetadata>
    {
        public List<ModelContentReport> ModelReports = new List<ModelContentReport>();
        public List<ImageContentReport> ImageReports = new List<ImageContentReport>();
        public List<VideoContentReport> VideoReports = new List<VideoContentReport>();
        public List<AudioContentReport> AudioReports = new List<AudioContentReport>();

        public override IEnumerable<ContentReport> ChildContentReports() =>
            ModelReports.Cast<ContentReport>().Concat(ImageReports).Concat(VideoReports).Concat(AudioReports);
    }
}
