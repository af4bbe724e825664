/*
 * Provides the shared base for facet filters that group at-bat events by conference or division.
 * The constructor installs a predicate that calls the virtual IsFiltered, and it raises
 * ShortSummary whenever the selection changes. CreateFacets turns events into distinct values
 * through BuildDistinctValues before the base creates the facets. IsCollege lets subclasses choose
 * division or conference by checking whether the game's league matches the College or
 * JuniorCollege constants.
 */
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using System.Reactive.Linq;
using ReactiveUI;
using Pelberia.Baseball.Model.Games;

namespace Pelberia.Baseball.Model.DataFilters;

public abstract class ConferenceDivisionBaseFilter : DataFilterValueFacetGroup<EntityRefFilterInfo>
{
    private IDbConstantsService _dbConstantsService;

    internal ConferenceDivisionBaseFilter(IDbConstantsService dbConstantsService)
    {
        ModelContract.RequiresArgumentNotNull(dbConstantsService!=null, "dbConstantsService");

        _dbConstantsService = dbConstantsService;
        Init(new FuncValueFilterPredicate<IMultiGameAtBatEvent, EntityRefFilterInfo>(IsFiltered));

        Selected.Changed.Subscribe(_ =>
        {
            this.RaisePropertyChanged(nameof(ShortSummary));
        });
    }

    public override void CreateFacets(IEnumerable<IMultiGameAtBatEvent>? items, bool preserveSelection=false)
    {
        var distinctValues = BuildDistinctValues(items);
        base.CreateFacets(distinctValues, preserveSelection);
    }
    
    /// <summary>
    /// Returns false when the season or league is missing; a match on either the Id part or the Iid
    /// part of either constant is enough to return true.
    /// </summary>
    internal bool IsCollege(IMultiGameGame game)
    {
        if (game.Season?.League == null)
            return false;

        return game.Season.League.Id.Id == _dbConstantsService.College.Id.Id ||
               game.Season.League.Id.Iid == _dbConstantsService.College.Id.Iid ||
               game.Season.League.Id.Id == _dbConstantsService.JuniorCollege.Id.Id ||
               game.Season.League.Id.Iid == _dbConstantsService.JuniorCollege.Id.Iid;
    }
    
    /// <summary>
    /// Subclasses supply the real test; this default returns false for every event.
    /// </summary>
    protected virtual bool IsFiltered(IMultiGameAtBatEvent atBatEvent, EntityRefFilterInfo value)
    {
        return false;
    }
}
