/*
 * Sets up the shared player facet base for the offensive side by returning true for IsOffensive.
 */
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets
{
    public class BallHandlersFacetsService : PlayerFacetsServiceBase
    {
        public BallHandlersFacetsService(ITeamsService dataProvider) : base(dataProvider) { }
        
        protected override bool IsOffensive => true;
    }
}
