/*
 * Splits the ball-in-play type filter's facets into two lists for a view, and raises change
 * notifications for both lists whenever the model is replaced or its facet collection changes.
 */
using ReactiveUI;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Filtering;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class BipTypeFilterViewModel : DataFilterViewModelBase
{
    public BipTypeFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.BIPType;

    /// <summary>
    /// Both lists come from the same facet order: with 10 facets, this list gets the first seven
    /// and the next list gets the remaining three. Both are null while there is no model.
    /// </summary>
    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>>? BipTypeGroup => Model?.BipTypeFilter.AllFacets.Take(7).ToArray();
    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>>? BipTypeAllFlyBalls => Model?.BipTypeFilter.AllFacets.Skip(7).ToArray();

    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        // This runs before the null check, so the view also refreshes when the model is cleared.
        RaiseChanged();

        if (Model is null)
            return;

        // Each new model gets its own subscription, which is tied to that model through
        // DisposeWithModel.
        Model.BipTypeFilter.AllFacets.Changed.Subscribe(v =>
        {
            RaiseChanged();
        }).DisposeWithModel(this);
    }

    private void RaiseChanged()
    {
        this.RaisePropertiesChanged(
            nameof(BipTypeGroup),
            nameof(BipTypeAllFlyBalls)
        );
    }
}
