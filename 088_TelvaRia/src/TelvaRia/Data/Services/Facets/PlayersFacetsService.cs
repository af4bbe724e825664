/*
 * Player facet service that passes IsOffensive true, so the player query gets true unless the
 * selection is defensive.
 */
using TelvaRia.Model.Services;

namespace TelvaRia.Data.Services.Facets;

public class PlayersFacetsService : PlayerFacetsServiceBase
{
    public PlayersFacetsService(ITeamsService teamsService) : base(teamsService)
    {
    }

    protected override bool IsOffensive => true;
}
