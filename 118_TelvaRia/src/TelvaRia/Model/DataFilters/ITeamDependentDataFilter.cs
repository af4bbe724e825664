/*
 * Data filter bound to a team selection that can be set.
 */
using TelvaRia.Model.DataFilters.Team;
using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;

namespace TelvaRia.Model.DataFilters;

public interface ITeamDependentDataFilter : IDataFilter
{   
    ITeamSelection TeamContext { get; set; }
}
