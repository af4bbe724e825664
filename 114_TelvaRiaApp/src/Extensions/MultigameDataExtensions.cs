/*
 * Helpers for multigame statistics: CastFor narrows stat items to the type a view shows, and the
 * builder extensions add a descending sort on one stat column plus a filter on IsVisible.
 */
using TelvaRia.Core.ViewModels.HeatMap;
using TelvaRia.Model.Services.DataGrid;
using Pelberia.HeatMap.Model;

namespace TelvaRia.App.Extensions;

public static class MultigameDataExtensions
{
    public static IEnumerable<MGFGPStatInfoBase> CastFor(this IEnumerable<MGFGPStatInfoBase> statItems, MGViewType viewType)
    {
        // For the two player grid views, OfType keeps only MGPlayerStatInfo items and drops the
        // rest; every other view gets the sequence unchanged.
        return viewType switch
        {
            MGViewType.PlayersGrid or MGViewType.PickedPlayersGrid =>
                statItems.OfType<MGPlayerStatInfo>(),
            _ => statItems,
        };
    }

    public static IDataCollectionViewBuilder WithVisibleAndFgaOrderedConstraints(this IDataCollectionViewBuilder builder)
    {
        return builder.WithSorting("FGA", descending: true)
            .WithVisibleFilter();
    }

    public static IDataCollectionViewBuilder WithVisibleAndShotsCountOrderedConstraints(this IDataCollectionViewBuilder builder)
    {
        return builder.WithSorting("ShotsCount", descending: true)
            .WithVisibleFilter();
    }

    public static IDataCollectionViewBuilder WithVisibleFilter(this IDataCollectionViewBuilder builder)
    {
        return builder.WithFilter<MGStatInfo>(item => item.IsVisible);
    }
}
