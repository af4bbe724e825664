using System.Collections.Generic;
using System.Threading.Tasks;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Core.Services;

/// <summary>
/// Represents a service that collects additional match data on heatmap players
/// </summary>
public interface IPlayersEnricher
{
    /// <summary>
    /// Replaces the missing team name in players parameters
    /// </summary>
    /// <returns></returns>
    Task PopulateMissingTeamNames(IReadOnlyCollection<HeatMapShotPlayer> players);
}
