/*
 * Builds the eight placeholders of the extended play-types report. Each method fetches one or two
 * filters from the facet service factory, usually turning on IsOverallSelected. In two cases it
 * adds a query-string filter requiring "doubled" to be true. Every result goes through one private
 * helper, which passes it to the shared placeholder factory with ExpressionGrouping.OR and the
 * AndGroups stage. Only the name, the operator and the filters therefore differ between tags. The
 * methods share no state beyond the two injected factories.
 */
using TelvaRia.Data.Extensions;
using TelvaRia.Data.Services.Facets;
using TelvaRia.Model.DataFilters;
using TelvaRia.Model.DataFilters.DefenseHalfCourt;
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.PlayTypes;
using System.Threading.Tasks;
using ExpressionGrouping = TelvaRia.Model.Reporting.ExpressionGrouping;

namespace TelvaRia.Core.Services.Tags.BuiltinReports
{
    public class PlayTypesExtendedTagsPlaceholderFactory : IPlayTypesExtendedTagsPlaceholderFactory
    {
        private readonly IFilterFacetsServiceFactory _facetServiceFactory;
        private readonly IPlaceholderFactory _placeholderFactory;

        public PlayTypesExtendedTagsPlaceholderFactory(IFilterFacetsServiceFactory facetServiceFactory, IPlaceholderFactory placeholderFactory)
        {
            _facetServiceFactory = facetServiceFactory;
            _placeholderFactory = placeholderFactory;
        }

        public async Task<TagPlaceholder> CreateISODefenseCommits()
        {
            // Two filters of the same type: the first is fetched with ISODefenseCommits only and
            // gets the overall flag. The second is also fetched with ShotByDefenseCommits and
            // keeps the flag as returned. The two are joined with And.
            var overallFilter = await _facetServiceFactory.GetFilter<IsoDefenseCommitsFilter>(FiltrationPlayType.ISODefenseCommits);
            overallFilter.IsOverallSelected = true;
            var specificFilter = await _facetServiceFactory.GetFilter<IsoDefenseCommitsFilter>(FiltrationPlayType.ISODefenseCommits, FiltrationPlayType.ShotByDefenseCommits);

            return GetTagPlaceholder("ISO - Defense Commits", LogicalOperator.And, overallFilter, specificFilter);
        }

        public async Task<TagPlaceholder> CreateIsolationIncludingPasses()
        {
            // IsOverallSelected has to be set before GetTagPlaceholder runs, since that call
            // converts the filters into the report expression right away.
            var isoDerivedFilter =
                await _facetServiceFactory.GetFilter<IsoDerivedOffenseFilter>(FiltrationPlayType.ISODerivedOffense);
            isoDerivedFilter.IsOverallSelected = true;

            var isoSingleCover =
                await _facetServiceFactory.GetFilter<IsoSingleCoveredFilter>(FiltrationPlayType.ISOSingleCovered);
            isoSingleCover.IsOverallSelected = true;

            return GetTagPlaceholder("Isolation Including Passes", LogicalOperator.And, isoDerivedFilter, isoSingleCover);
        }

        public async Task<TagPlaceholder> CreatePAndRBHDefenseCommits()
        {
            var pAndRFilter = await _facetServiceFactory.GetFilter<PAndRBallHandlerDerivedOffenseFilter>(FiltrationPlayType.PandRBallHandlerDerivedOffense);
            pAndRFilter.IsOverallSelected = true;

            // A query-string filter built with "and" as its argument, holding one condition that
            // "doubled" equals true. It is joined to the derived-offense filter with Or, whereas
            // the including-passes tags use And.
            var doubledFilter = new QueryStringFilterBuilder("and").WithEqual("doubled", true).Build();
            return GetTagPlaceholder("P&R BH - Defense Commits", LogicalOperator.Or, pAndRFilter, doubledFilter);
        }

        public async Task<TagPlaceholder> CreatePAndRBHTraps()
        {
            // Only the Trap value of FiltrationDefenseHalfCourt is requested for a
            // DoubleTrapFilter; CreatePostUpHardDouble uses the same filter type with HardDouble
            // instead.
            var trapFilter =
                await _facetServiceFactory.GetEnumBasedFilter<DoubleTrapFilter, FiltrationDefenseHalfCourt>(FiltrationDefenseHalfCourt.Trap);

            return GetTagPlaceholder("P&R BH - Traps", LogicalOperator.Or, trapFilter);
        }

        public async Task<TagPlaceholder> CreatePickAndRollIncludingPasses()
        {
            var derivedOffenseFilter =
                await _facetServiceFactory.GetFilter<PAndRBallHandlerDerivedOffenseFilter>(FiltrationPlayType.PandRBallHandlerDerivedOffense);
            derivedOffenseFilter.IsOverallSelected = true;

            var singleCover =
                await _facetServiceFactory.GetFilter<PAndRBallHandlerSingleCoveredFilter>(FiltrationPlayType.PandRBallHandlerSingleCovered);
            singleCover.IsOverallSelected = true;

            return GetTagPlaceholder("Pick And Roll Including Passes", LogicalOperator.And, derivedOffenseFilter, singleCover);
        }

        public async Task<TagPlaceholder> CreatePostUpDefenseCommits()
        {
            var derivedOffenseFilter =
                await _facetServiceFactory.GetFilter<PostUpDerivedOffenseFilter>(FiltrationPlayType.PostUpDerivedOffense);
            derivedOffenseFilter.IsOverallSelected = true;

            // Same doubled-equals-true condition as the P&R ball-handler defense-commit tag, here
            // paired with the post-up derived-offense filter.
            var doubledFilter = new QueryStringFilterBuilder("and").WithEqual("doubled", true).Build();
            return GetTagPlaceholder("Post-Up - Defense Commits ", LogicalOperator.Or, derivedOffenseFilter, doubledFilter);
        }

        public async Task<TagPlaceholder> CreatePostUpHardDouble()
        {
            var hardDoubleFilter =
                await _facetServiceFactory.GetEnumBasedFilter<DoubleTrapFilter, FiltrationDefenseHalfCourt>(FiltrationDefenseHalfCourt.HardDouble);

            return GetTagPlaceholder("Post-Up - Hard Double", LogicalOperator.Or, hardDoubleFilter);
        }

        public async Task<TagPlaceholder> CreatePostUpsIncludingPasses()
        {
            var postUpDerivedOffenseFilter =
                await _facetServiceFactory.GetFilter<PostUpDerivedOffenseFilter>(FiltrationPlayType.PostUpDerivedOffense);
            postUpDerivedOffenseFilter.IsOverallSelected = true;

            var singleCoveredFilter =
                await _facetServiceFactory.GetFilter<PostUpSingleCoveredFilter>(FiltrationPlayType.PostUpSingleCovered);
            singleCoveredFilter.IsOverallSelected = true;

            return GetTagPlaceholder("Post-Ups Including Passes", LogicalOperator.And, postUpDerivedOffenseFilter, singleCoveredFilter);
        }

        /// <summary>
        /// Fixes grouping to OR (the Model.Reporting ExpressionGrouping aliased above) and the
        /// stage to AndGroups for every tag. For example, "P&amp;R BH - Traps" becomes one filter
        /// with operator Or, grouping OR and stage AndGroups.
        /// </summary>
        private TagPlaceholder GetTagPlaceholder(string name, LogicalOperator op, params IFilter[] filters)
        {
            return _placeholderFactory.GetTagPlaceholder(name, op, ExpressionGrouping.OR, ReportGenerationStageType.AndGroups,
            filters);
        }
    }
}
