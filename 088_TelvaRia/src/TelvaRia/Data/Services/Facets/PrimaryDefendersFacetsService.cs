/*
 * Player facet service that passes IsOffensive false, so the player query gets false unless the
 * selection is defensive, when it gets true.
 */
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets;

public class PrimaryDefendersFacetsService : PlayerFacetsServiceBase
{
    public PrimaryDefendersFacetsService(ITeamsService dataProvider) : base(dataProvider)
    {
    }

    protected override bool IsOffensive => false;
}
