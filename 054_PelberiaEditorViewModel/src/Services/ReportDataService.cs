using Pelberia.Editor.Infrastructure.Composition;
using Pelberia.Editor.ViewModel.Interfaces;
using Pelberia.Editor.ViewModel.Model;
using Pelberia.Editor.Model;
using Pelberia.Editor.ViewModel.Services.BoxScore;
using LanvaLix.Editor;
using LanvaLix.Tagging;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Editor.ViewModel.Services
{
    /// <summary>
    /// Service with some data generation for report purposes.
    /// </summary>
    public class ReportDataService : IReportDataService
    {
        private ISportReportStatsParser[] _boxScoreDataParsers;
        private readonly IDependencyInjectionContainer _diContainer;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReportDataService"/> class.
        /// </summary>
        /// <param name="diContainer">Injected DI container</param>
        public ReportDataService(IDependencyInjectionContainer diContainer)
        {
            // Parsers are resolved once here, so any registered after construction are not seen.
            _boxScoreDataParsers = diContainer.GetServices<ISportReportStatsParser>().ToArray();
            _diContainer = diContainer;
        }

        /// <summary>
        /// Let you know if a supplied <see cref="CustomerEdit"/> has box-score data or not.
        /// </summary>
        /// <returns>Returns true if <see cref="CustomerEdit"/>'s sport is supported by a box-score data service</returns>
        public bool HasBoxScoreStats(CustomerEdit edit)
        {
            // A null edit or sport yields a null id, which matches no parser unless one has a null
            // SportId.
            return HasBoxScoreStats(edit?.Sport?.Id);
        }

        /// <summary>
        /// Let you know if there is some box-score data for the selected sport id or not.
        /// </summary>
        /// <returns>Returns true if the selected sport has box-score data</returns>
        public bool HasBoxScoreStats(string sportId)
        {
            // Several parsers with the same SportId are allowed here, but only the first is used
            // by GetBoxScoreStats.
            return _boxScoreDataParsers.Any(p => p.SportId == sportId);
        }

        /// <summary>
        /// Let you know if a supplied <see cref="CustomerEdit"/> requires to compute ShotChart stats or not.
        /// </summary>
        /// <returns>Returns true if <see cref="CustomerEdit"/>'s sport is supported by a ShotChart data service</returns>
        public bool HasShotChartStats(CustomerEdit edit)
        {
            return HasShotChartStats(edit?.Sport?.Id);
        }

        /// <summary>
        /// Let you know if there is some ShotChart data for the selected sport id or not.
        /// </summary>
        /// <returns>Returns true if the selected sport has ShotChart data</returns>
        public bool HasShotChartStats(string sportId)
        {
            // Only basketball has shot-chart data; this id must match
            // BasketballBoxScoreStatsParser.SportId.
            return sportId == "570aaedc46c5d11de0f8c0bc";
        }

        /// <summary>
        /// Generate box-score data for selected sport id.
        /// </summary>
        /// <returns>Box-score data dictionary based on player</returns>
        public ReportStats GetBoxScoreStats(string sportId, Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags)
        {
            // An unsupported sport returns an empty ReportStats rather than null.
            if (!HasBoxScoreStats(sportId))
            {
                return new ReportStats();
            }
            return _boxScoreDataParsers.First(p => p.SportId == sportId).ParseReportStats(availableClipsAndTheirTags);
        }

        /// <summary>
        /// A new parser instance is created per call and configured from the same clips it then
        /// parses.
        /// </summary>
        public ReportStats GetUserTagStats(Dictionary<EditorClip, EventTag[]> availableClipsAndTheirTags)
        {
            var stats = _diContainer.CreateInstance<UserTagReportStatsParser>();
            stats.InitConfiguration(availableClipsAndTheirTags);
            return stats.ParseReportStats(availableClipsAndTheirTags);
        }
    }
}
