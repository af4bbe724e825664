/*
 * Group facet service bound to the PostUp play type. All the population logic lives in
 * PlayTypeGroupFacetsServiceBase.
 */
using TelvaRia.Model.DataFilters.PlayTypes;

namespace TelvaRia.Data.Services.Facets.PlayTypes {

    public class PostUpGroupFacetsService : PlayTypeGroupFacetsServiceBase {

        public PostUpGroupFacetsService(IFilterFacetsServiceFactory facetServiceFactory) : base(facetServiceFactory) {
        }

        protected override FiltrationPlayType PlayType {
            get { return FiltrationPlayType.PostUp; }
        }

    }

}
