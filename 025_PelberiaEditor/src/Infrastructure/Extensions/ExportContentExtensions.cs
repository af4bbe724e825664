/*
 * Chooses the word shown for exported content: "Segment" when the content is a segment source,
 * otherwise "Clip", in singular or plural form.
 */
using Pelberia.Editor.Model.Content.Interfaces;
using Pelberia.Editor.Model.Playback;

namespace Pelberia.Editor.Infrastructure.Extensions;

public static class ExportContentExtensions
{
    public static string GetExportEntityName(this IEnumerable<IExportContent> itemsToExport, bool plural = false)
    {
        // In a mixed list, a single segment source is enough to name the whole export
        // "Segment(s)". An empty list gives "Clip(s)".
        return GetExportEntityName(itemsToExport.OfType<ISegmentSource>().Any(), plural);
    }

    public static string GetExportEntityName(this IExportContent itemToExport, bool plural = false)
    {
        return GetExportEntityName(itemToExport is ISegmentSource, plural);
    }

    private static string GetExportEntityName(bool isSegmentSource, bool plural = false)
    {
        return isSegmentSource ? ("Segment", "Segments").Choose(plural) : ("Clip", "Clips").Choose(plural);
    }

    private static string Choose(this (string name, string pluralName) names, bool plural = false)
    {
        return plural ? names.pluralName : names.name;
    }
}
