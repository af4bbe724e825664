using Pelberia.Editor.ViewModel.Model;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Services;

/// <summary>
/// Defines parsing of sport report stats.
/// </summary>
internal interface ISportReportStatsParser
{
    /// <summary>
    /// Sport this parser handles; used to pick a parser for each sport.
    /// </summary>
    string SportId { get; }

    /// <summary>
    /// Works out report statistics from clips mapped to their event tags.
    /// </summary>
    ReportStats ParseReportStats(Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags);
}
