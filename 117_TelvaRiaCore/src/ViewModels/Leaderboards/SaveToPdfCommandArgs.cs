/*
 * Data passed to SaveToPdfCommand.Execute: the report title, the filter view model whose
 * selections are resolved, and the rows and column order printed in the PDF.
 */
using System.Collections.Generic;

namespace TelvaRia.Core.ViewModels.Leaderboards
{
    public class SaveToPdfCommandArgs
    {
        public string Title { get; set; }
        public LeaderboardsFilterViewModel LeaderboardsFilterViewModel { get; set; }
        public IReadOnlyCollection<LeaderboardsRowViewModel> LeaderboardRows { get; set; }
        public IReadOnlyCollection<string> OrderedColumnKeys { get; set; }

        /// <summary>
        /// Sets nothing, so every property stays null until it is assigned.
        /// </summary>
        public SaveToPdfCommandArgs()
        {
            
        }
    }
}
