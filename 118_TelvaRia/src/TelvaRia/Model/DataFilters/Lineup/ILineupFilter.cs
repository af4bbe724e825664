/*
 * Team-dependent lineup filter with an offense flag and all-selected state. It adds a CreateFacets
 * overload that takes players instead of untyped values.
 */
using System.Collections.Generic;
using TelvaRia.Model.Reporting;
using Pelberia.Common;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.Lineup;


public interface ILineupFilter : ITeamDependentDataFilter
{
    bool Offense { get; }

    bool IsAllSelected { get; set; }

    void CreateFacets(IEnumerable<TelvaRia.Model.Games.Player> players, bool preserveSelection = false);
}
