/*
 * Team-dependent filter that also returns its selected, visible game stats.
 */
using System.Collections.Generic;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Games;

public interface IGamesFilter : ITeamDependentDataFilter
{
    IEnumerable<BasketballGameStats> GetSelectedAndVisibleValues();
}
