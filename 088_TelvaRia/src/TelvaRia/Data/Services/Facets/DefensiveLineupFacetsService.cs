/*
 * Sets up the shared player facet base for the defensive side by returning false for IsOffensive.
 */
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets
{
    public class DefensiveLineupFacetsService : PlayerFacetsServiceBase
    {
        public DefensiveLineupFacetsService(ITeamsService dataProvider) : base(dataProvider) { }
        
        protected override bool IsOffensive => false;
    }
}
