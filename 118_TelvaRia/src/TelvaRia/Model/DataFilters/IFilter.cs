/*
 * Base filter contract: a summary text and a leaderboards-disabled flag.
 */
namespace TelvaRia.Model.DataFilters;

public interface IFilter
{
    string Summary { get; }
    
    bool LeaderboardsDisabled { get;}
}
