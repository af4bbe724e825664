/*
 * Describes a media asset held by a container service, and a source that feeds such assets. The
 * asset's timestamps, size, frame rate and length are nullable, so a missing value stays null
 * instead of zero or DateTime.MinValue.
 */
using System;

namespace LanvaLix.Operations.Containers
{
    public class ContainerServiceAsset
    {
        public string Id { get; set; }

        public string EntityId { get; set; }

        public DateTime? CreationDate { get; set; }

        public DateTime? ModificationDate { get; set; }

        public DateTime? StartTime { get; set; }

        public DateTime? Expiry { get; set; }

        public string Status { get; set; }

        public string Origin { get; set; }

        public string Resolution { get; set; }

        public double? SizeBytes { get; set; }

        public int? Fps { get; set; }

        public string Format { get; set; }

        public float? LengthSeconds { get; set; }

        public string ContentType { get; set; }

        public string EncodingInfo { get; set; }

        public string Locale { get; set; }

        public string SourceId { get; set; }

        public string SourceType { get; set; }
    }

    public class ContainerServiceAssetSource
    {
        public string SourceId { get; set; }
        public string SourceName { get; set; }
        public int BitRate { get; set; }
        /// <summary>
        /// The source keeps its frame rate as a string, while ContainerServiceAsset uses int?, so a
        /// value has to be converted before the two can be compared.
        /// </summary>
        public string Fps { get; set; }
        public string Resolution { get; set; }
        public string SourceType { get; set; }
    }
}
