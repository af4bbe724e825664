/*
 * Fills a ShotDistancesFilter in two parts. Bespoke distances come from the simple values provider
 * and are added only when there are any. Two fixed ranges are always added, short from 0 to 35 and
 * long from 36 to 72, each fully selected. Any other filter type throws InvalidOperationException,
 * and the work is synchronous.
 */
using System.Threading;
using System.Threading.Tasks;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.ShotDistances;
using TelvaRia.Model.DataFilters.Team;
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets {

    public class ShotDistancesFacetsService : IFilterFacetsService {

        /// <summary>
        /// The long range starts one above the short range's maximum, so the two ranges touch but
        /// share no value.
        /// </summary>
        private const int LongMaximumDistance = 72;

        private const int LongMinimumDistance = 36;

        private const int ShortMaximumDistance = 35;

        private const int ShortMinimumDistance = 0;

        private readonly ISimpleValuesDataProvider _simpleValuesDataProvider;

        public ShotDistancesFacetsService(ISimpleValuesDataProvider simpleValuesDataProvider) {
            _simpleValuesDataProvider = simpleValuesDataProvider;
        }

        public Task PopulateFilter(IDataFilter filter, ITeamSelection? teamSelection = null, CancellationToken cancellationToken = default) {
            var shootingDistanceFilter = filter as ShotDistancesFilter;
            if (shootingDistanceFilter is null) {
                throw new InvalidOperationException("Expected ShotDistancesFilter, a different filter was passed.");
            }

            var bespokeDistances = _simpleValuesDataProvider.GetShotDistances();
            // An empty provider result leaves the bespoke sub-filter without new facets.
            if (bespokeDistances.Any()) {
                shootingDistanceFilter.BespokeShotDistancesFilter.CreateFacets(bespokeDistances);
            }

            var rangeShortDistance = GetRangeDefinition(ShortMinimumDistance, ShortMaximumDistance, RangeType.Short);
            var rangeLongDistance = GetRangeDefinition(LongMinimumDistance, LongMaximumDistance, RangeType.Long);
            // The long range is passed before the short range.
            shootingDistanceFilter.RangeShotDistancesFilter.CreateFacets(new []{ rangeLongDistance, rangeShortDistance });

            return Task.CompletedTask;
        }

        private RangeShotDistanceDefinition GetRangeDefinition(int minDistance, int maxDistance, RangeType rangeType) {
            // Each range starts fully selected and not excluded, with the selection equal to its
            // bounds.
            return new RangeShotDistanceDefinition {
                IsExcluded = false,
                Min = minDistance,
                SelectionStart = minDistance,
                SelectionEnd = maxDistance,
                Max = maxDistance,
                RangeType = rangeType
            };
        }

    }

}
