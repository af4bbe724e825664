using Pelberia.Controls.HeatMap.Specialized.MultiGame.Model;
using Pelberia.Filtering;

namespace TelvaRia.Model.DataFilters.BallHandlers;

/// <summary>
/// Describes state of a facet in a group.
/// </summary>
public class BallHandlerFilterFacetState : FilterFacetState<HeatMapShot>
{
    public BallHandlerFilterFacetState(BallHandlerFilterFacet facet)
        : base(facet)
    {
        PrePass  = facet.PrePass;
        PostPass = facet.PostPass;
    }

    /// <summary>
    /// Gets value indicating if player used in pre-pass mode.
    /// </summary>
    public bool PrePass { get; }
    /// <summary>
    /// Gets value indicating if player used in post-pass mode.
    /// </summary>
    public bool PostPass { get; }

    /// <summary>
    /// See <see cref="FilterFacetState{TFiltrationData}.RestoreState"/>
    /// </summary>
    public override void RestoreState(IFilterFacet<HeatMapShot> facet)
    {
        // The base restore runs first, since selecting the facet may set PostPass by default; the
        // stored flags then overwrite it.
        base.RestoreState(facet);

        // The cast throws if the facet is not a BallHandlerFilterFacet.
        var ballHandlerFacet = (BallHandlerFilterFacet)facet;
        ballHandlerFacet.PrePass  = PrePass;
        ballHandlerFacet.PostPass = PostPass;
    }
}
