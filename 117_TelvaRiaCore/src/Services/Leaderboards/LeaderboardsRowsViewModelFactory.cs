/*
 * Creates a new leaderboard row view model per call, converting the custom report into a tag
 * report with ModelBuilder.GetTagReport and pairing it with the team name.
 */
using TelvaRia.Core.ViewModels.Leaderboards;
using TelvaRia.Data;
using TelvaRia.Model.Reporting;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Core.Services.Leaderboards
{
    public class LeaderboardsRowsViewModelFactory : ILeaderboardsRowsViewModelFactory
    {
        public LeaderboardsRowViewModel GetRowViewModel(CustomReport report, string teamName)
        {
            return new LeaderboardsRowViewModel(ModelBuilder.GetTagReport(report), teamName);
        }
    }
}
