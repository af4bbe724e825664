/*
 * Group facet service bound to the pick-and-roll ball-handler play type. All the population logic
 * lives in PlayTypeGroupFacetsServiceBase.
 */
using TelvaRia.Model.DataFilters.PlayTypes;

namespace TelvaRia.Data.Services.Facets.PlayTypes {

    public class PAndRBallHandlerGroupFacetsService : PlayTypeGroupFacetsServiceBase {

        public PAndRBallHandlerGroupFacetsService(IFilterFacetsServiceFactory facetServiceFactory) : base(facetServiceFactory) {
        }

        protected override FiltrationPlayType PlayType {
            get { return FiltrationPlayType.PandRBallHandler; }
        }

    }

}
