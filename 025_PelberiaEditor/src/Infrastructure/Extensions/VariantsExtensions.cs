/*
 * Maps the editor's video quality setting to the download client's quality, and orders HLS
 * variants by how close their bandwidth is to that quality's numeric value.
 */
using Pelberia.Editor.Model;
using Pelberia.Media.Formats.HLS;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class VariantsExtensions
{
    /// <summary>
    /// Variants with no bandwidth count as 0, and equally close variants keep their input order
    /// because OrderBy is stable.
    /// </summary>
    internal static IEnumerable<HLSVariant> VariantsSortedByPriority(
        this IEnumerable<HLSVariant> original,
        EditorVideoQuality preferredQuality)
        => original.OrderBy(v => Math.Abs(v.Bandwidth.GetValueOrDefault() - (int)preferredQuality.GetDownloadVideoQuality()));

    public static Asset.DownloadClient.VideoQuality GetDownloadVideoQuality(this EditorVideoQuality editorVideoQuality)
        => editorVideoQuality switch
        {
            EditorVideoQuality.Low => Asset.DownloadClient.VideoQuality.Low,
            EditorVideoQuality.Medium => Asset.DownloadClient.VideoQuality.Medium,
            EditorVideoQuality.High => Asset.DownloadClient.VideoQuality.High,
            _ => throw new ArgumentOutOfRangeException(nameof(editorVideoQuality), editorVideoQuality, null)
        };
}
