/*
 * Presents the next-fielder facets of the current model in three consecutive slices: facets 0–3,
 * 4–7, and 8 onward. For 10 facets the slices hold 4, 4 and 2. Each time the model changes, and
 * each time that facet collection reports a change, the three slice properties are raised together
 * so the view re-reads them.
 */
using System.Collections;
using Pelberia.Baseball.Core.Services;
using Pelberia.Baseball.Model.DataFilters;
using Pelberia.Baseball.Model.MultiGame;
using Pelberia.Common;
using Pelberia.Filtering;
using ReactiveUI;

namespace Pelberia.Baseball.Core.ViewModels.DataFilters;

public sealed class NextFielderDataFilterViewModel : DataFilterViewModelBase
{
    public NextFielderDataFilterViewModel(IDataFilterStateProvider stateProvider) : base(stateProvider)
    {
    }

    internal override DataFilterMenuItem MenuItem => DataFilterMenuItem.NextFielder;

    /// <summary>
    /// Null when there is no model; otherwise the first four facets, or fewer if fewer exist.
    /// </summary>
    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>>? FirstPart => Model?.NextFielderFilter.AllFacets.Take(4);
    
    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>>? SecondPart => Model?.NextFielderFilter.AllFacets.Skip(4).Take(4);
    
    public IEnumerable<IFilterFacet<IMultiGameAtBatEvent>>? ThirdPart => Model?.NextFielderFilter.AllFacets.Skip(8);
    
    protected override void OnModelChanged()
    {
        base.OnModelChanged();
        
        // Raised at once so the view picks up the new model's facets before any later change
        // notification.
        RaiseChanged();

        // The subscription is tied to the current model, so it is disposed with that model rather
        // than piling up across model swaps.
        Model?.NextFielderFilter.AllFacets.Changed.Subscribe(v =>
        {
            RaiseChanged();
        }).DisposeWithModel(this);
    }

    private void RaiseChanged()
    {
        this.RaisePropertiesChanged(nameof(FirstPart), nameof(SecondPart), nameof(ThirdPart));
    }
}
