/*
 * Turns the selected ball-handler facets into one string expression. Pre-pass players give a
 * "balldelivered" condition joined by And to a "rootplayer" condition, post-pass players give a
 * "primaryplayer" condition, and the two parts are joined by Or.
 */
using TelvaRia.Model.DataFilters.Expressions;
using TelvaRia.Model.DataFilters.Expressions.Converters;

namespace TelvaRia.Model.DataFilters.BallHandlers;

/// <summary>
/// Handles convertation of <see cref="BallHandlersFilter"/> to <see cref="DataFilterStringExpression"/>.
/// </summary>
public sealed class BallHandlersFilterExpressionConverter : DataFilterExpressionConverter<BallHandlersFilter, DataFilterStringExpression>
{
    /// <summary>
    /// See <see cref="IDataFilterExpressionConverter.GetExpression"/>
    /// </summary>
    public override DataFilterStringExpression GetExpression(BallHandlersFilter filter)
    {
        ModelContract.RequiresArgumentNotNull(filter != null, nameof(filter));

        // An empty filter returns the empty expression before any facet is read.
        if (filter.IsEmpty)
        {
            return DataFilterStringExpression.Empty;
        }

        // Only selected facets count, and selecting a facet with neither flag set turns on
        // PostPass, so a selected facet normally has at least one flag.
        var facets = filter.AllFacets.OfType<BallHandlerFilterFacet>()
                           .Where(facet => facet.IsSelected)
                           .ToList();

        // A facet with both flags lands in both arrays; for A (pre-pass) and B (both), the
        // pre-pass array holds A and B and the post-pass array holds B.
        var selectedPlayerIidsForPrepass = facets.Where(facet => facet.PrePass)
                                                 .Select(facet => facet.Model.Id.Iid)
                                                 .ToArray();

        var selectedPlayerIidsForPostpass = facets.Where(facet => facet.PostPass)
                                                  .Select(facet => facet.Model.Id.Iid)
                                                  .ToArray();

        // Each side stays null when no selected facet has its flag, and that null is what gets
        // passed to Or.
        string? prePasses = null;
        string? postPasses = null;
        
        if (selectedPlayerIidsForPrepass.Any())
        {
            var balldeliveredExpression = DataFilterStringExpression.Build("balldelivered", true);
            var rootplayerExpression =
                DataFilterStringExpression.Build("rootplayer", selectedPlayerIidsForPrepass);

            prePasses = DataFilterStringExpression.And(balldeliveredExpression, rootplayerExpression);
        }

        if (selectedPlayerIidsForPostpass.Any())
        {
            postPasses =
                DataFilterStringExpression.Build("primaryplayer", selectedPlayerIidsForPostpass);
        }

        // A shot matches if it meets the pre-pass part or the post-pass part.
        return DataFilterStringExpression.Or(prePasses, postPasses);
    }
}
