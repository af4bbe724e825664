/*
 * Report statistics: checks whether box score or shot chart stats exist, either for an edit or for
 * a sport id, and builds box score or user tag stats from clips mapped to their tags.
 */
using Pelberia.Editor.ViewModel.Model;
using LanvaLix.Editor;
using LanvaLix.Tagging;

namespace Pelberia.Editor.ViewModel.Interfaces
{
    public interface IReportDataService
	{
        bool HasBoxScoreStats(CustomerEdit edit);
        bool HasBoxScoreStats(string sportId);

        bool HasShotChartStats(CustomerEdit edit);
		bool HasShotChartStats(string sportId);

        /// <summary>
        /// Both builders return a nullable result.
        /// </summary>
        ReportStats? GetBoxScoreStats(string sportId, Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags);

        ReportStats? GetUserTagStats(Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags);

    }
}
