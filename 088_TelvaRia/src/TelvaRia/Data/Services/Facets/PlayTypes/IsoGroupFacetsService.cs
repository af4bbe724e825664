/*
 * Group facet service bound to the ISO play type. All the population logic lives in
 * PlayTypeGroupFacetsServiceBase.
 */
using TelvaRia.Model.DataFilters.PlayTypes;

namespace TelvaRia.Data.Services.Facets.PlayTypes {

    public class IsoGroupFacetsService : PlayTypeGroupFacetsServiceBase {

        public IsoGroupFacetsService(IFilterFacetsServiceFactory facetServiceFactory) : base(facetServiceFactory) {
        }

        protected override FiltrationPlayType PlayType {
            get { return FiltrationPlayType.ISO; }
        }

    }

}
