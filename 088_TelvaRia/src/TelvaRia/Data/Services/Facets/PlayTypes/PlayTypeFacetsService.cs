/*
 * Fills one play-type filter with the play-type groups the values provider returns for the play
 * type fixed when the service is built. The work is synchronous, so the returned task is already
 * complete.
 */
using Pelberia;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.PlayTypes;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets.PlayTypes {

    public class PlayTypeFacetsService : IPlayTypeFacetsService, IFilterFacetsService {

        private readonly IPlayTypeValuesDataProvider _playTypeValuesDataProvider;

        /// <summary>
        /// Fixed at construction, so each play type needs its own instance.
        /// </summary>
        public FiltrationPlayType PlayType { get; }

        public PlayTypeFacetsService(IPlayTypeValuesDataProvider playTypeValuesDataProvider, FiltrationPlayType playType) {
            _playTypeValuesDataProvider = playTypeValuesDataProvider;
            PlayType = playType;
        }

        public Task PopulateFilter(IDataFilter filter, ITeamSelection? teamSelection = null, CancellationToken cancellationToken = default) {
            // Unlike the group services, any filter that does not implement IPlayTypeFilter makes
            // this throw NotSupportedException.
            if (filter is not IPlayTypeFilter pickAndRollHandlerFilter) {
                throw new NotSupportedException<IDataFilter>(filter);
            }

            var playTypeGroups = _playTypeValuesDataProvider.GetPlayTypesGroups(PlayType);
            pickAndRollHandlerFilter.PopulateFilter(PlayType, playTypeGroups);
            return Task.CompletedTask;
        }

    }

}
