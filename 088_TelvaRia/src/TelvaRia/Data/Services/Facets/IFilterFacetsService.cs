/*
 * Declares services that fill an IDataFilter with its facets, optionally narrowed by a team
 * selection. One variant has a settable GamesDataType, and the other is tied to a fixed play type.
 */
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.Team;
using System.Threading;
using System.Threading.Tasks;

namespace TelvaRia.Data.Services.Facets
{
    public interface IFilterFacetsService
    {
        Task PopulateFilter(
            IDataFilter filter,
            ITeamSelection teamSelection = null,
            CancellationToken cancellationToken = default);
    }

    public interface IGamesFacetsService : IFilterFacetsService
    {
        GamesDataType GamesDataType { get; set; }
    }

    /// <summary>
    /// Lists the three kinds of games data a games facets service can be set to fill.
    /// </summary>
    public enum GamesDataType
    {
        Default,
        PlayTypes,
        ShotTypes
    }

    public interface IPlayTypeFacetsService : IFilterFacetsService
    {
        FiltrationPlayType PlayType { get; }
    }
}
